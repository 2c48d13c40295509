using System.Globalization;

/// <summary>
/// The device's language and country, from the process culture (LANG on the desktop); English and
/// the US when the culture names neither.
/// </summary>
public static class Locale
{
	// ISO 639-1 code, e.g. "en".
	public static string GetLanguage()
	{
		CultureInfo culture = GetCulture();
		return (culture == null) ? "en" : culture.TwoLetterISOLanguageName;
	}

	// The language's English name, as the localisation files are named, e.g. "English".
	public static string GetLanguageName()
	{
		CultureInfo culture = GetCulture();
		if (culture == null)
		{
			return "English";
		}
		while (!culture.IsNeutralCulture && culture.Parent != CultureInfo.InvariantCulture)
		{
			culture = culture.Parent;
		}
		return culture.EnglishName;
	}

	// ISO 3166 two-letter code, e.g. "GB".
	public static string GetCountry()
	{
		CultureInfo culture = GetCulture();
		if (culture != null)
		{
			string[] parts = culture.Name.Split('-');
			string country = parts[parts.Length - 1];
			if (parts.Length > 1 && country.Length == 2)
			{
				return country.ToUpperInvariant();
			}
		}
		return "US";
	}

	private static CultureInfo GetCulture()
	{
		CultureInfo culture = CultureInfo.CurrentUICulture;
		return string.IsNullOrEmpty(culture.Name) ? null : culture;
	}
}
