/*
 * Wraps Android's UriMatcher so that paths are registered with, and matches come back as, the enum
 * below instead of raw integers.
 */
using Android.Content;
using Android.Net;

namespace SylaVo.Data.SqlContentProvider.Provider
{
	class MiroviaUriMatcher : UriMatcher
	{
		public MiroviaUriMatcher(int code) : base(code) { }

		internal enum MiroviaUriMatcherCode
		{
			/// <summary>
			/// Set to the base class's -1 so that the codes after it count up from 0, an order that
			/// GetType relies on.
			/// </summary>
			NoMatch = UriMatcher.NoMatch,
			AllTranslations,
			OneTranslation,
			AllBooks,
			OneBook,
			AllChapters,
			OneChapter,
			AllVerses,
			OneVerse,
			AllTexts,
			OneText,
			AllApps,
			OneApp,
			AllPassagePicks,
			OnePassagePick,
			AllAppPassagePicks,
			OneAppPassagePick,
		}

		public void AddURI(string authority, string path, MiroviaUriMatcherCode code)
		{
			AddURI(authority, path, (int)code);
		}

		public new MiroviaUriMatcherCode Match(Uri uri)
		{
			return (MiroviaUriMatcherCode)base.Match(uri);
		}
	}
}
