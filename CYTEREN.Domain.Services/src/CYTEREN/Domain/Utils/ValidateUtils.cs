using System;
using System.Collections.Generic;
using System.Linq;
using Splat;

namespace CYTEREN.Domain.Utils;

public static class ValidateUtils {
  /// <summary>
  ///   Ensure parameter != null; throws ArgumentNullException
  /// </summary>
  /// <param name="parameter"></param>
  /// <param name="parameterName"></param>
  public static void EnsureNotNull(this object parameter, string parameterName) {
    if (parameter == null) {
      throw new ArgumentNullException(parameterName);
    }
  }

  /// <summary>
  ///   Ensure parameter != null && !empty; throws ArgumentNullException
  /// </summary>
  /// <param name="parameter"></param>
  /// <param name="parameterName"></param>
  public static void EnsureNotNullOrEmpty(this string? parameter, [System.Runtime.CompilerServices.CallerArgumentExpression(nameof(parameter))] string parameterName = "") {
    // Empty strings are rejected with ArgumentNullException as well, not ArgumentException.
    if (string.IsNullOrEmpty(parameter)) {
      throw new ArgumentNullException(parameterName);
    }
  }

  /// <summary>
  ///   Ensure enumerable != null && !empty; throws ArgumentNullException
  /// </summary>
  /// <param name="enumerable"></param>
  /// <param name="enumerableName"></param>
  public static void EnsureNotNullOrEmpty<T>(this IEnumerable<T> enumerable, string enumerableName) {
    // Any() may start enumerating the sequence, so a single-pass enumerable loses its first item.
    if (enumerable is null || !enumerable.Any()) {
      throw new ArgumentNullException(enumerableName);
    }
  }

  /// <summary>
  ///   Ensere positive; throws ArgumentOutOfRangeException
  /// </summary>
  /// <param name="number"></param>
  /// <param name="parameterName"></param>
  public static void EnsurePositive(int number, string parameterName) {
    // Zero passes; only negative numbers are rejected.
    if (number < 0) {
      throw new ArgumentOutOfRangeException(parameterName);
    }
  }

  //Not all Services are registered as Class (Like Sockets. Deal with it) -> They are not always available
  //A null check ensures we use a registered instance

  /// <summary>
  ///   Ensure Service != null; throws NullReferenceException
  /// </summary>
  /// <param name="service"></param>
  public static T EnsureService<T>(this T service) {
    // The passed instance wins; the Splat locator is asked only when it is null, and the exception
    // text is always the literal "T".
    return service ?? Locator.Current.GetService<T>() ?? throw new NullReferenceException(nameof(T));
  }
}
