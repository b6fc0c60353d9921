/*
 * Parses a delay extension element into a DelayExtension. It copies the stamp and from attributes
 * of the current element, then reads forward to the closing "x" tag and passes every text event it
 * meets to SetContent. Parsing errors are logged rather than thrown, and the partly filled object
 * is still returned.
 */
using NLog;
using org.jivesoftware.smack.packet;
using org.jivesoftware.smack.provider;
using org.jivesoftware.smack.xml;
using System;
using System.Reflection;

namespace CYTEREN.Domain.Services.Chat.Models
{
    public class DelayExtensionProvider : ExtensionElementProvider
    {
        private static readonly Logger Logger = SolvaRia.Utils.Utils.NLogConfigurator.GetLogger4CurrentClass(MethodBase.GetCurrentMethod()?.DeclaringType);

        public override Element parse(XmlPullParser xpp, int c, XmlEnvironment xe)
        {
            var result = new DelayExtension();
            try
            {
                var attrCount = xpp.getAttributeCount();
                for (var i = 0; i < attrCount; i++)
                {
                    var attrValue = xpp.getAttributeValue(i);

                    // Attributes other than stamp and from are ignored.
                    switch (xpp.getAttributeName(i))
                    {
                        case STAMP_ATTRIBUTE_NAME:
                            result.SetStamp(attrValue);
                            break;
                        case "from":
                            result.SetFrom(attrValue);
                            break;
                    }
                }

                var eventType = xpp.getEventType();
                // Only an end tag named "x" stops the loop; any other end tag is passed over. For
                // example, "<x stamp='…'>hi</x>" yields one text event, "hi", and then the loop
                // ends.
                while (eventType != XmlPullParser.Event.END_ELEMENT || xpp.getName() != "x")
                {
                    // Check for content
                    if (eventType == XmlPullParser.Event.TEXT_CHARACTERS)
                    {
                        result.SetContent(xpp.getText());
                    }
                    eventType = xpp.next();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return result;
        }
        private const string FROM_ATTRIBUTE_NAME = "from";
        private const string STAMP_ATTRIBUTE_NAME = "stamp";
    }
}
