// Stand-in for PELVOVANUpdate.dll, the maker's native update library that PbResource's
// LanguageLoader calls through [DllImport("PELVOVANUpdate.dll", EntryPoint = "GetLanguage")]
// (int GetLanguage(void)). The real library is not available; this one answers the UI language
// id from the POSIX locale variables so the program and tests run off Windows.
//
// The ids are FontDef.LANG_SUPPORT in 002_PbResource/src/FontDef.cs. LC_ALL, then LC_MESSAGES,
// then LANG decides (the POSIX order); an empty, "C" / "POSIX" or unknown locale gives English.
//
// On Windows the user's UI language (GetUserDefaultUILanguage) decides instead.
//
// Built by 002_PbResource/PbResource.csproj (target PbCompileNativeStub) when not on Windows:
//   g++ -shared -fPIC -O2 -o PELVOVANUpdate.dll.so PELVOVANUpdate.cpp
// The Windows DLL beside it (win-x64/PELVOVANUpdate.dll) is built with MinGW:
//   x86_64-w64-mingw32-g++ -shared -O2 -static -o win-x64/PELVOVANUpdate.dll PELVOVANUpdate.cpp

#include <cstdlib>
#include <cstring>
#ifdef _WIN32
#include <windows.h>
#define STUB_API extern "C" __declspec(dllexport)
#else
#define STUB_API extern "C" __attribute__((visibility("default")))
#endif

namespace
{
    enum LangSupport
    {
        NONE = 0,
        SP_ENG = 1,
        SP_CHN = 2,
        SP_CHW = 3,
        SP_DEU = 4,
        SP_KOR = 5,
        SP_ESP = 6,
        SP_RUS = 7,
        SP_ITA = 8,
        SP_JPN = 9,
        SP_FRA = 10,
        SP_NLD = 11,
        SP_POL = 12,
        SP_PTB = 13
    };

    const char* UiLocale()
    {
#ifdef _WIN32
        // "ja-JP" is read as "ja_JP".
        static char buffer[LOCALE_NAME_MAX_LENGTH];
        wchar_t name[LOCALE_NAME_MAX_LENGTH];
        int length = LCIDToLocaleName(MAKELCID(GetUserDefaultUILanguage(), SORT_DEFAULT), name, LOCALE_NAME_MAX_LENGTH, 0);
        for (int i = 0; i < length; i++)
        {
            buffer[i] = name[i] == L'-' ? '_' : (char)name[i];
        }
        buffer[length > 0 ? length - 1 : 0] = '\0';
        return buffer;
#endif
        const char* names[] = { "LC_ALL", "LC_MESSAGES", "LANG" };
        for (const char* name : names)
        {
            const char* value = std::getenv(name);
            if (value != nullptr && value[0] != '\0')
            {
                return value;
            }
        }
        return "";
    }

    bool StartsWith(const char* text, const char* prefix)
    {
        return std::strncmp(text, prefix, std::strlen(prefix)) == 0;
    }

    int LanguageOf(const char* locale)
    {
        // The language is the part before '_', '.', '@' or '-', e.g. "ja" in "ja_JP.UTF-8".
        char lang[8] = { 0 };
        size_t n = 0;
        while (locale[n] != '\0' && locale[n] != '_' && locale[n] != '.' && locale[n] != '@'
               && locale[n] != '-' && n < sizeof(lang) - 1)
        {
            lang[n] = locale[n];
            n++;
        }
        const char* rest = locale + n;

        if (std::strcmp(lang, "zh") == 0)
        {
            // Traditional Chinese for Taiwan, Hong Kong, Macau and the Hant script.
            bool traditional = StartsWith(rest, "_TW") || StartsWith(rest, "_HK") || StartsWith(rest, "_MO")
                || std::strstr(rest, "Hant") != nullptr;
            return traditional ? SP_CHW : SP_CHN;
        }
        if (std::strcmp(lang, "de") == 0) return SP_DEU;
        if (std::strcmp(lang, "ko") == 0) return SP_KOR;
        if (std::strcmp(lang, "es") == 0) return SP_ESP;
        if (std::strcmp(lang, "ru") == 0) return SP_RUS;
        if (std::strcmp(lang, "it") == 0) return SP_ITA;
        if (std::strcmp(lang, "ja") == 0) return SP_JPN;
        if (std::strcmp(lang, "fr") == 0) return SP_FRA;
        if (std::strcmp(lang, "nl") == 0) return SP_NLD;
        if (std::strcmp(lang, "pl") == 0) return SP_POL;
        if (std::strcmp(lang, "pt") == 0) return SP_PTB;  // the only Portuguese supported
        return SP_ENG;
    }
}

STUB_API int GetLanguage()
{
    return LanguageOf(UiLocale());
}
