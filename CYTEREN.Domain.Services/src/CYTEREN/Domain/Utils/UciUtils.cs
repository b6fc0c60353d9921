/*
 * Converts between .NET lists and Java lists for the Smack and UCI libraries. It also maps the
 * app's XmppPresenceState to a Smack presence type and mode, and a UCI ChatPresence back to
 * XmppPresenceState. The list converters skip null entries and silently drop items whose
 * conversion throws, so a result can be shorter than its input. A null Java list gives an empty
 * result.
 */
using System;
using System.Collections.Generic;
using de.cyteren.integration.uci.java.v30.values;
using java.util;
using org.jivesoftware.smack.packet;
using CYTEREN.Domain.Models.Events;
using Enum = java.lang.Enum;

namespace CYTEREN.Domain.Utils;

public static class UciUtils {
  /// <summary>
  ///   Converts a Collection of strings into a Java LinkedList
  /// </summary>
  /// <param name="ids"></param>
  /// <returns></returns>
  public static LinkedList ConvertToJavaLinkedList(List<string> ids) {
    LinkedList newList = new LinkedList();

    foreach (string entry in ids) {
      // Null and empty strings are dropped: ["a", "", null] gives a list holding only "a".
      if (!string.IsNullOrEmpty(entry)) {
        newList.add(entry);
      }
    }

    return newList;
  }

  public static List<int> ConvertToIntList(List entries) {
    if (entries is null) {
      return [];
    }

    var ret = new List<int>();

    for (int i = 0; i < entries.size(); i++) {
      try {
        object parameter = entries.get(i);

        if (parameter is null) {
          continue;
        }

        // Each entry is parsed from its string form, so "12" adds 12. A value such as "x", or one
        // outside the int range, throws and is skipped by the empty catch.
        ret.Add(java.lang.Integer.parseInt(parameter.ToString()));
      } catch {
      }
    }

    return ret;
  }

  public static List<string> ConvertToStringList(List entries) {
    if (entries is null) {
      return [];
    }

    var ret = new List<string>();

    for (int i = 0; i < entries.size(); i++) {
      try {
        // A null entry throws here, and the catch below skips it.
        string? parameter = entries.get(i).ToString();

        if (parameter is null) {
          continue;
        }

        ret.Add(parameter);
      } catch {
      }
    }

    return ret;
  }

  /// <summary>
  ///   Converts an Smack Presence to its UCI - Pendant
  /// </summary>
  /// <param name="presenceState"></param>
  /// <param name="presenceType"></param>
  /// <param name="presenceMode"></param>
  internal static void ConvertPresence(XmppPresenceState presenceState, ref Presence.Type presenceType,
    ref Presence.Mode presenceMode) {
    // These defaults are set first, so any state the switch does not match ends as
    // unavailable/away.
    presenceType = Presence.Type.unavailable;
    presenceMode = Presence.Mode.away;

    switch (presenceState) {
      case XmppPresenceState.Available: {
        presenceType = Presence.Type.available;
        presenceMode = Presence.Mode.available;
        break;
      }

      case XmppPresenceState.FreeForChat: {
        presenceType = Presence.Type.available;
        presenceMode = Presence.Mode.chat;
        break;
      }

      case XmppPresenceState.Away: {
        presenceType = Presence.Type.available;
        presenceMode = Presence.Mode.away;
        break;
      }

      case XmppPresenceState.ExtendedAway: {
        presenceType = Presence.Type.available;
        presenceMode = Presence.Mode.xa;
        break;
      }

      case XmppPresenceState.DoNotDisturb: {
        presenceType = Presence.Type.available;
        presenceMode = Presence.Mode.dnd;
        break;
      }

      default: {
        presenceType = Presence.Type.unavailable;
        presenceMode = Presence.Mode.away;
        break;
      }
    }
  }

  public static XmppPresenceState ConvertPresence(ChatPresence chatPresence) {
    XmppPresenceState newState = XmppPresenceState.Unavailable;

    try {
      // The mapping goes by position: the Java enum's ordinal is cast directly to
      // XmppPresenceState. If anything throws, including a null chatPresence, the result stays
      // Unavailable.
      newState = (XmppPresenceState)((Enum)chatPresence).ordinal();
    } catch (Exception) {
    }

    return newState;
  }
}
