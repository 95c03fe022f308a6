/*
 * Holds one shared static CultureInfo that any caller can read or assign.
 */
using MiveNia.Localization;
using System.Globalization;

namespace MiveNia.Localization
{
  public class LocalizedCulture
  {
    public static CultureInfo LocalCultureInfo;
  }
}
