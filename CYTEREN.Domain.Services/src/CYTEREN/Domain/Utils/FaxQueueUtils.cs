/*
 * Helpers for a serial fax queue. ReadInputFile turns rows of fax number and PDF path into
 * QueuedFax items, ExtractFaxNumber pulls a number marked by @@ signs out of a text file, and
 * GetQueuedFaxStateInfo renders a fax state as localized text. Both number paths pass the raw
 * number through the injected phone number converter with an unknown source, so the final number
 * depends on that service. Apart from the shared logger and the compiled regex, the class holds no
 * state.
 */
using Microsoft.VisualBasic.FileIO;
using NLog;
using SolvaRia.Utils.Utils;
using CYTEREN.Domain.Services.Call.Phone.Interfaces;
using CYTEREN.Domain.Services.Call.Phone.Models;
using CYTEREN.Domain.Services.Fax.Models;
using CYTEREN.Localization;
using System.Text.RegularExpressions;

namespace CYTEREN.Domain.Utils;

public static class FaxQueueUtils
{
	#region fields
	private static readonly Logger Logger = NLogConfigurator.GetLogger4CurrentClass();

	/// <summary>
	/// Matches a number wrapped in double at signs, such as @@+49 (89) 123-45@@, and captures the
	/// text between the markers in group 1. An optional leading plus is followed by digits and
	/// separators such as parentheses, spaces, dashes, dots and slashes.
	/// </summary>
	private const string NumberPattern = @"\@\@(\+?[\d\(\) -\./]+)\@\@";

	private static readonly Regex NumberRegex = new Regex(NumberPattern,RegexOptions.Compiled | RegexOptions.IgnoreCase);

	#endregion

	#region fax queue handling

	/// <summary>
	/// Rows may be split by comma or semicolon, and quoted fields are unquoted. Rows with fewer
	/// than two fields are skipped without a log entry, and fields past the second are ignored.
	/// Every other rejected row is logged as a warning and skipped. The result holds only rows with
	/// a usable number and an existing .pdf file, and each item carries the same output path and
	/// delete flag.
	/// </summary>
	public static List<QueuedFax> ReadInputFile(string serialFaxInputFile, string serialFaxOutputFile,
	                                         bool deletePdfAfterSent, IPhoneNumberConverterService phoneNumberConverterService)
	{
		var qFaxes = new List<QueuedFax>();
		
		using (var parser = new TextFieldParser(serialFaxInputFile))
		{
			// Set the field type and delimiters
			parser.TextFieldType = FieldType.Delimited;
			parser.Delimiters = [",", ";"];

			parser.HasFieldsEnclosedInQuotes = true; // Set to true if your CSV uses quotes

			// Read until the end of the file
			while (!parser.EndOfData)
			{
				// Read fields in the current line
				var fields = parser.ReadFields();
				if (fields is {Length: >= 2})
				{
					// 2-Fax number
					var faxNumber = fields[0];
					var cleanedFaxNumber = phoneNumberConverterService.CleanAndFixDialString(faxNumber, PhoneNumberSource.IsFromUnknownSource);
					if (string.IsNullOrEmpty(cleanedFaxNumber))
					{
						Logger.Warn("Cleaned fax number is empty. Orignal number: " + faxNumber);
						continue;
					}

					// 3-Fax file (e.g. "C:\\temp\\PrintInvoice-39.pdf")
					var faxPdfFile = fields[1];
					if (string.IsNullOrEmpty(faxPdfFile))
					{
						Logger.Warn("No fax file name. Fax number: " + faxNumber);
						continue;
					}
					// The extension check ignores case, so INVOICE.PDF passes. A path with no
					// extension yields an empty string and is rejected.
					if (Path.GetExtension(faxPdfFile).ToLower() != ".pdf")
					{
						Logger.Warn("No pdf file name: "+faxPdfFile);
						continue;
					}

					// An exception from the existence check is logged and only that row is
					// skipped, so the rest of the file is still read.
					try
					{
						if (!File.Exists(faxPdfFile))
						{
							Logger.Warn("Pdf file not found: " + faxPdfFile);
							continue;
						}
					}
					catch (Exception ex)
					{
						Logger.Error(ex, $"Pdf file not found: {faxPdfFile}");
						continue;
					}

					Logger.Trace($"Send fax to number: {cleanedFaxNumber}, original number: {faxNumber}, file: {faxPdfFile}");
					qFaxes.Add(new QueuedFax
					{
						FaxNumber = cleanedFaxNumber,
						FilePath = faxPdfFile,
						DeleteTemporaryFile = deletePdfAfterSent,
						OriginalFaxNumber = faxNumber,
						ResultOutputPath = serialFaxOutputFile
					});
				}
			}

			return qFaxes;
		}
	}

	/// <summary>
	/// Returns an empty string for a null, empty or missing path. Only the first marked number in
	/// the file is used, and if none is found the empty string is still handed to the converter.
	/// Read errors are written to the console and rethrown.
	/// </summary>
	public static string ExtractFaxNumber(string textFile, IPhoneNumberConverterService phoneNumberConverterService)
	{
		if(string.IsNullOrEmpty(textFile))
			return string.Empty;

		if (!File.Exists(textFile))
			return string.Empty;

		Logger.Trace("DetermineFaxNumberFromFile: Trying to determine number from fax text file.");
		string faxNumber = string.Empty;

		try
		{
			using (var streamReader = new StreamReader(textFile))
			{
				var text = streamReader.ReadToEnd();
				Match match = NumberRegex.Match(text);
				if (match.Success)
				{
					faxNumber = match.Groups[1].Value;
				}
			}
		}
		catch (Exception ex)
		{
			Console.WriteLine(ex);
			throw;
		}

		Logger.Trace("DetermineFaxNumberFromFile: Number retrieved from file: " + faxNumber);
		return phoneNumberConverterService.CleanAndFixDialString(faxNumber, PhoneNumberSource.IsFromUnknownSource);
	}

	/// <summary>
	/// States not listed map to an empty string. With a non-zero retryCount, the state text and the
	/// count are formatted through FaxQueueResultWithCount. For example, Busy with 2 retries yields
	/// that template filled with the busy text and 2.
	/// </summary>
	public static string GetQueuedFaxStateInfo(OneHubOutgoingFaxState outgoingFaxState, int retryCount)
	{
		var stateInfo = outgoingFaxState switch
						{
							OneHubOutgoingFaxState.Sent => LocalizationResource.FaxQueueSent,
							OneHubOutgoingFaxState.NoFile => LocalizationResource.FaxQueueNoFile,
							OneHubOutgoingFaxState.Busy => LocalizationResource.FaxQueueBusy,
							OneHubOutgoingFaxState.NoAnswer => LocalizationResource.FaxQueueNoAnswer,
							OneHubOutgoingFaxState.NoFax => LocalizationResource.FaxQueueNoFaxDevice,
							OneHubOutgoingFaxState.Failed => LocalizationResource.FaxQueueFailed,
							OneHubOutgoingFaxState.Waiting => LocalizationResource.FaxQueueWaiting,
							OneHubOutgoingFaxState.Proceeding => LocalizationResource.FaxQueueProceeding,
							OneHubOutgoingFaxState.Sending => LocalizationResource.FaxQueueSending,
							OneHubOutgoingFaxState.Uncertain => LocalizationResource.FaxQueueUncertain,
							OneHubOutgoingFaxState.Unspecified => LocalizationResource.FaxQueueQueued,
							_ => string.Empty
						};

		return retryCount == 0
			       ? stateInfo
			       : string.Format(LocalizationResource.FaxQueueResultWithCount, stateInfo, retryCount);
	}
	#endregion
}
