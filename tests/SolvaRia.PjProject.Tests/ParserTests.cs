/*
 * Table-driven tests for the static Parser helpers that read SIP text. They cover addresses read
 * into a display name and user part, Diversion headers read into a redirecting party,
 * message-summary bodies read into new and old voice-message counts, and UTF-8 text that was
 * misread as single-byte text. Each case states the exact tuple or string expected, including
 * inputs that must give empty results.
 */
using SolvaRia.PjProject.Utils;

namespace SolvaRia.PjProject.Tests;

public class ParserTests
{
    /// <summary>
    /// The rows cover quoted and bare names, escaped quotes, parameters after the address, sips
    /// with a port, tel URIs, a percent-encoded %2B read as +, only the first of two addresses
    /// being read, a host with no user (giving an empty number), and bare digits taken as the
    /// number.
    /// </summary>
    [Theory]
    [InlineData("\"Max Muster\" <sip:1234@pbx.example.com;user=phone>;tag=a1", "Max Muster", "1234")]
    [InlineData("Max Muster <sips:1234@pbx.example.com:5061>", "Max Muster", "1234")]
    [InlineData("<sip:1234;phone-context=pbx@pbx.example.com>", "", "1234")]
    [InlineData("sip:1234@pbx.example.com;tag=a1", "", "1234")]
    [InlineData("<tel:+4930123456;phone-context=+49>", "", "+4930123456")]
    [InlineData("\"Doe, \\\"JD\\\" John\" <sip:%2B4930123@pbx>, <tel:+4930999>", "Doe, \"JD\" John", "+4930123")]
    [InlineData("sip:pbx.example.com", "", "")]
    [InlineData("1234", "", "1234")]
    [InlineData("", "", "")]
    public void SipAddressGivesDisplayNameAndUserPart(string address, string name, string number)
    {
        Assert.Equal((name, number), Parser.ParseSipAddress(address));
    }

    [Fact]
    public void DiversionGivesTheMostRecentRedirectingParty()
    {
        // Of the two entries in one header, the first is expected along with its quoted name. The
        // next call also expects the first entry when a second Diversion line follows, and null
        // gives two empty strings.
        const string header = "Diversion: \"Reception\" <sip:100@pbx>;reason=no-answer;counter=1, <sip:200@pbx>;reason=unconditional";

        Assert.Equal(("Reception", "100"), Parser.ParseDiversionInfo(header));
        Assert.Equal(("", "200"), Parser.ParseDiversionInfo("<sip:200@pbx>;reason=user-busy\r\nDiversion: <sip:300@pbx>"));
        Assert.Equal(("", ""), Parser.ParseDiversionInfo(null));
    }

    [Theory]
    [InlineData("Messages-Waiting: yes\r\nMessage-Account: sip:*97@pbx\r\nVoice-Message: 2/8 (0/2)\r\n", 2, 8)]
    [InlineData("messages-waiting: no\nvoice-message:0/3", 0, 3)]
    [InlineData("Messages-Waiting: yes\r\nFax-Message: 1/0\r\n", 0, 0)]
    [InlineData("Voice-Message: many", 0, 0)]
    public void MessageSummaryGivesNewAndOldVoiceMessages(string body, int newMessages, int oldMessages)
    {
        Assert.Equal((newMessages, oldMessages), Parser.ParseMwiInfo(body));
    }

    [Theory]
    [InlineData("MÃ¼ller", "Müller")]
    [InlineData("StrauÃŸ", "Strauß")]
    [InlineData("Müller", "Müller")]
    [InlineData("Max", "Max")]
    public void Utf8MisreadAsAnsiIsReadAgain(string text, string expected)
    {
        Assert.Equal(expected, Parser.ConvertFromUtf8(text));
    }
}
