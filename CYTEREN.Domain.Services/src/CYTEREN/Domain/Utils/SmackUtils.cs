/*
 * Performs one-time setup of the Smack XMPP library. Initialize checks a static flag, then has
 * EnsureSmackInitialized install the StAX pull-parser factory and force Smack's static
 * initialization, and finally sets the default reply timeout. Exceptions are logged, not thrown,
 * so callers carry on even when setup fails.
 */
using System;
using java.util;
using NLog;
using org.jivesoftware.smack;
using org.jivesoftware.smack.xml;
using org.jivesoftware.smack.xml.stax;
using SolvaRia.Utils.Utils;

namespace CYTEREN.Domain.Utils;

public static class SmackUtils {
  static bool _isInitialized;

  static readonly Logger Logger = NLogConfigurator.GetLogger4CurrentClass();

  // Call per AppDomain
  public static void Initialize(bool isHeadlessClient) {
    try {
      if (_isInitialized) {
        return;
      }

      // The flag is set before the setup work, so a call that fails is not retried by later calls.
      _isInitialized = true;

      EnsureSmackInitialized();

      // The timeout is in milliseconds: 90000 (90 s) for headless clients, 15000 (15 s) otherwise.
      SmackConfiguration.setDefaultReplyTimeout(isHeadlessClient ? 90000 : 15000); //15s max for responding
      Logger.Info($"Smack {Smack.getVersion()} initialized.");
    } catch (Exception ex) {
      Logger.Error(ex, "Smack is not intialized, UCI / XMPP Login will not work.");
    }
  }

  //not public on purpose - use only initialize Logger properly
  static void EnsureSmackInitialized() {
    Logger.Debug("");

    // The StaxXmlPullParser requires one to use StaxXmlPullParserFactory explicitly
    // https://github.com/igniterealtime/Smack/blob/557de30b542b9fcfd26f8e79a896ae82d4186e29/documentation/streams/optimizing.md?plain=1#L71
    try {
      // The parser factory is set before Smack.ensureInitialized is called.
      SmackXmlParser.setXmlPullParserFactory(new StaxXmlPullParserFactory());

      Smack.ensureInitialized();
    } catch (Exception ex) {
      Logger.Error(ex);
    }
  }
}
