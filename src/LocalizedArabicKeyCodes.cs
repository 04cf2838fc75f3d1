using System.Collections.Generic;
using ArabicSupport;

/// <summary>
/// Arabic display names of keys. Callers pass every key name through Get whatever the language,
/// so the name comes back unchanged unless Arabic is active, and also when the table lacks it.
/// Callers show the result as it is (FixArabic leaves bracketed key names alone), so an Arabic name
/// comes back shaped, in display order.
/// </summary>
public static class LocalizedArabicKeyCodes
{
	private static readonly Dictionary<string, string> arabicNames = new Dictionary<string, string>
	{
		{ "Mouse", "الفأرة" },
		{ "Mouse0", "زر الفأرة الأيسر" },
		{ "Mouse1", "زر الفأرة الأيمن" },
		{ "Mouse2", "زر الفأرة الأوسط" },
		{ "Space", "مسافة" },
		{ "Return", "إدخال" },
		{ "KeypadEnter", "إدخال" },
		{ "Escape", "خروج" },
		{ "Tab", "جدولة" },
		{ "Backspace", "مسح للخلف" },
		{ "LeftShift", "Shift الأيسر" },
		{ "RightShift", "Shift الأيمن" },
		{ "LeftControl", "Ctrl الأيسر" },
		{ "RightControl", "Ctrl الأيمن" },
		{ "UpArrow", "السهم العلوي" },
		{ "DownArrow", "السهم السفلي" },
		{ "LeftArrow", "السهم الأيسر" },
		{ "RightArrow", "السهم الأيمن" },
	};

	public static string Get(string keyName)
	{
		string arabicName;
		// Before a language is loaded, none is active, so Arabic is not either.
		if (keyName != null && LocalizationManager.ActiveLanguage != null && LocalizationManager.IsArabic && arabicNames.TryGetValue(keyName, out arabicName))
		{
			return ArabicFixer.Fix(arabicName);
		}
		return keyName;
	}
}
