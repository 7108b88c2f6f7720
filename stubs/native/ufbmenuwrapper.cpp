// Stand-in for UFBMenuWrapper.dll, the maker's user-feedback library that FrameUI/UFBWrapper.cs
// loads from beside the program (LoadLibrary/GetProcAddress) to open the feedback web page.
// There is no feedback server here: IsFeedbackPageAvailable reports the page unavailable and
// ShowFeedbackPage fails with 0xE0000001 (no connection), or 0xE0000005 for a language the
// service does not serve (it serves Japanese, 1041, only) and E_FAIL for missing arguments.
// GetLocalizedResource gives the texts of the ids the wrapper asks for (2000: menu text,
// 3000-3005: errors), in Japanese for 1041 and in English otherwise: called with a null buffer
// it answers the length, then fills a buffer of that length plus the terminator.
//
// Build: g++ -shared -fPIC -O2 -o UFBMenuWrapper.dll.so ufbmenuwrapper.cpp
//   Windows (MinGW, the DLL in win-x64/ beside it):
//   x86_64-w64-mingw32-g++ -shared -O2 -static -Wl,--kill-at -o win-x64/UFBMenuWrapper.dll ufbmenuwrapper.cpp

#ifdef _WIN32
#define UFB_API extern "C" __declspec(dllexport)
#define UFB_CALL __stdcall
#else
#define UFB_API extern "C" __attribute__((visibility("default")))
#define UFB_CALL
#endif

namespace
{
    const int JAPANESE = 1041;
    const int S_OK_ = 0;
    const int E_FAIL_ = static_cast<int>(0x80004005u);
    const int E_NO_CONNECTION = static_cast<int>(0xE0000001u);
    const int E_LANGUAGE = static_cast<int>(0xE0000005u);

    struct Text
    {
        int id;
        const char16_t* japanese;
        const char16_t* english;
    };

    const Text TEXTS[] = {
        { 2000, u"フィードバックを送る", u"Send feedback" },
        { 3000, u"フィードバックサーバーに接続できません。", u"The feedback server cannot be reached." },
        { 3001, u"フィードバックページが見つかりません。", u"The feedback page was not found." },
        { 3002, u"ブラウザーを起動できません。", u"The web browser cannot be started." },
        { 3003, u"このソフトウェアはフィードバックの対象ではありません。", u"This software takes no feedback." },
        { 3004, u"この言語ではフィードバックを送れません。", u"Feedback cannot be sent in this language." },
        { 3005, u"フィードバックページを開けません。", u"The feedback page cannot be opened." },
    };
}

UFB_API int UFB_CALL IsFeedbackPageAvailable(int category, int languageId, int* valid)
{
    (void)category;
    (void)languageId;
    if (valid == nullptr)
    {
        return E_FAIL_;
    }
    *valid = 0;  // no feedback server to send to
    return S_OK_;
}

UFB_API int UFB_CALL GetLocalizedResource(int messageId, int languageId, char16_t* buffer, int* size)
{
    if (size == nullptr)
    {
        return E_FAIL_;
    }
    for (const Text& text : TEXTS)
    {
        if (text.id != messageId)
        {
            continue;
        }
        const char16_t* s = languageId == JAPANESE ? text.japanese : text.english;
        int length = 0;
        while (s[length] != 0)
        {
            length++;
        }
        if (buffer != nullptr)
        {
            for (int i = 0; i <= length; i++)
            {
                buffer[i] = s[i];
            }
        }
        *size = length;
        return S_OK_;
    }
    *size = 0;
    return E_FAIL_;
}

UFB_API int UFB_CALL ShowFeedbackPage(const char16_t* appNameId, int languageId, const char16_t* appVersion)
{
    if (appNameId == nullptr || appVersion == nullptr || appNameId[0] == 0 || appVersion[0] == 0)
    {
        return E_FAIL_;
    }
    return languageId == JAPANESE ? E_NO_CONNECTION : E_LANGUAGE;
}
