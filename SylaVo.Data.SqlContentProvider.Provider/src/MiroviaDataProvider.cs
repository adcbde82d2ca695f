/*
 * Serves an SQLite database to other apps through Android's content provider interface, with each
 * table reached by its own content URI. A static matcher turns an incoming URI into a code. That
 * code picks the table name from CollectionNames. For single-row URIs, AddIdToSelection adds the
 * numeric last path segment to the WHERE clause. OnCreate must run before any other member: it
 * seeds the database file from a bundled asset if the file is absent and opens the one connection
 * that every query and write uses. Inserts, updates and deletes notify observers of the URI once
 * the database call returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.Provider;
using Android.Runtime;
using SylaVo.DataAccess;
using static SylaVo.Data.SqlContentProvider.Provider.MiroviaUriMatcher;

namespace SylaVo.Data.SqlContentProvider.Provider
{
	/// <summary>
	/// Exported makes the provider reachable by other apps, gated by separate read and write
	/// permissions. The authority here must equal the one registered in BuildUriMatcher, or no URI
	/// will match.
	/// </summary>
	[ContentProvider(
		new[] { "com.sylavo.reader.MiroviaDataProvider" }, 
		ReadPermission = "com.sylavo.reader.MiroviaDataProvider.permission.CONTENT_PROVIDER_READ",
		WritePermission = "com.sylavo.reader.MiroviaDataProvider.permission.CONTENT_PROVIDER_WRITE",
		Exported = true)]
	public class MiroviaDataProvider : ContentProvider
	{
		// Asset used only to seed the database. It is copied under the name DatabaseName, not
		// opened under its own name.
		const string BibleDatabaseName = "Bible.sqlite3";
		// File name inside the app's database directory; OnCreate checks for this file and the
		// connection opens it.
		const string DatabaseName = "MiroviaData.sqlite3";

		// Shared by all operations and null until OnCreate has run.
		MiroviaSqlConnection database;

		public override bool OnCreate()
		{
			string databasePath = Context.GetDatabasePath(DatabaseName).Path;
			// Copying only when the file is missing keeps rows written on earlier runs from being
			// replaced by the asset on later starts.
			if (!File.Exists(databasePath))
			{
				using (var db = Context.Assets.Open(BibleDatabaseName))
				{
					Helpers.CopyBinaryFile(db, databasePath);
				}
			}
			// The connection is opened after the copy, so it finds the seeded file rather than an
			// empty new database.
			this.database = new MiroviaSqlConnection(Context, DatabaseName);
			return true;
		}

		// Collection codes pass the caller's filter through unchanged, while single-row codes also
		// restrict by _id. Grouping and having are never used. An unmatched URI, including
		// NoMatch, throws ArgumentException.
		public override ICursor Query(global::Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			MiroviaUriMatcherCode miroviaUriMatcherCode = uriMatcher.Match(uri);
			string selectionWithId;
			string[] selectionArgsWithId;
			switch (miroviaUriMatcherCode)
			{
				case MiroviaUriMatcherCode.AllTranslations:
				case MiroviaUriMatcherCode.AllBooks:
				case MiroviaUriMatcherCode.AllChapters:
				case MiroviaUriMatcherCode.AllVerses:
				case MiroviaUriMatcherCode.AllTexts:
				case MiroviaUriMatcherCode.AllApps:
				case MiroviaUriMatcherCode.AllPassagePicks:
				case MiroviaUriMatcherCode.AllAppPassagePicks:
					return database.ReadableDatabase.Query(CollectionNames[miroviaUriMatcherCode], projection,
						selection, selectionArgs, null, null, sortOrder);
				case MiroviaUriMatcherCode.OneTranslation:
				case MiroviaUriMatcherCode.OneBook:
				case MiroviaUriMatcherCode.OneChapter:
				case MiroviaUriMatcherCode.OneVerse:
				case MiroviaUriMatcherCode.OneText:
				case MiroviaUriMatcherCode.OneApp:
				case MiroviaUriMatcherCode.OnePassagePick:
				case MiroviaUriMatcherCode.OneAppPassagePick:
					AddIdToSelection(uri.LastPathSegment, selection, selectionArgs,
						out selectionWithId, out selectionArgsWithId);
					return database.ReadableDatabase.Query(CollectionNames[miroviaUriMatcherCode], projection,
						selectionWithId, selectionArgsWithId, null, null, sortOrder);
				default:
					throw new ArgumentException(string.Format("Invalid query URI {0}", uri));
			}
		}

		// Only collection URIs are accepted; a URI ending in an id falls to default and throws.
		// InsertOrThrow raises on failure instead of returning -1, so notification and the result
		// URI happen only for a stored row. Inserting into .../app with new row 12 returns
		// .../app/12.
		public override global::Android.Net.Uri Insert(global::Android.Net.Uri uri, ContentValues values)
		{
			MiroviaUriMatcherCode miroviaUriMatcherCode = uriMatcher.Match(uri);
			switch (miroviaUriMatcherCode)
			{
				case MiroviaUriMatcherCode.AllTranslations:
				case MiroviaUriMatcherCode.AllBooks:
				case MiroviaUriMatcherCode.AllChapters:
				case MiroviaUriMatcherCode.AllVerses:
				case MiroviaUriMatcherCode.AllTexts:
				case MiroviaUriMatcherCode.AllApps:
				case MiroviaUriMatcherCode.AllPassagePicks:
				case MiroviaUriMatcherCode.AllAppPassagePicks:
					long id = database.WritableDatabase.InsertOrThrow(CollectionNames[miroviaUriMatcherCode], null, values);
					Context.ContentResolver.NotifyChange(uri, null);
					return ContentUris.WithAppendedId(uri, id);
				default:
					throw new ArgumentException(string.Format("Invalid insert URI {0}", uri));
			}
		}

		// Only the translation table can be updated. Every other known table throws
		// InvalidOperationException before the database is touched. Returns the number of rows
		// changed.
		public override int Update(global::Android.Net.Uri uri, ContentValues values, string selection, string[] selectionArgs)
		{
			int result;
			string selectionWithId;
			string[] selectionArgsWithId;
			MiroviaUriMatcherCode miroviaUriMatcherCode = uriMatcher.Match(uri);
			switch (miroviaUriMatcherCode)
			{
				case MiroviaUriMatcherCode.AllTranslations:
					result = database.WritableDatabase.Update(
						CollectionNames[miroviaUriMatcherCode], values, selection, selectionArgs);
					break;
				case MiroviaUriMatcherCode.OneTranslation:
					AddIdToSelection(uri.LastPathSegment, selection, selectionArgs,
						out selectionWithId, out selectionArgsWithId);
					result = database.WritableDatabase.Update(
						CollectionNames[miroviaUriMatcherCode], values, selectionWithId, selectionArgsWithId);
					break;
				case MiroviaUriMatcherCode.AllBooks:
				case MiroviaUriMatcherCode.OneBook:
					throw new InvalidOperationException("Book update not supported");
				case MiroviaUriMatcherCode.AllChapters:
				case MiroviaUriMatcherCode.OneChapter:
					throw new InvalidOperationException("Chapter update not supported");
				case MiroviaUriMatcherCode.AllVerses:
				case MiroviaUriMatcherCode.OneVerse:
					throw new InvalidOperationException("Verse update not supported");
				case MiroviaUriMatcherCode.AllTexts:
				case MiroviaUriMatcherCode.OneText:
					throw new InvalidOperationException("Text update not supported");
				case MiroviaUriMatcherCode.AllApps:
				case MiroviaUriMatcherCode.OneApp:
					throw new InvalidOperationException("App update not supported");
				case MiroviaUriMatcherCode.AllPassagePicks:
				case MiroviaUriMatcherCode.OnePassagePick:
					throw new InvalidOperationException("Passage pick update not supported");
				case MiroviaUriMatcherCode.AllAppPassagePicks:
				case MiroviaUriMatcherCode.OneAppPassagePick:
					throw new InvalidOperationException("App passage pick update not supported");
				default:
					throw new ArgumentException(string.Format("Invalid update URI {0}", uri));
			}
			// Reached only from the two translation cases, because every other case throws.
			Context.ContentResolver.NotifyChange(uri, null);
			return result;
		}

		// Chapters and verses cannot be deleted. Every other table accepts both forms: the
		// collection URI deletes by the caller's filter, and the single-row URI also restricts by
		// _id. Returns the number of rows removed.
		public override int Delete(global::Android.Net.Uri uri, string selection, string[] selectionArgs)
		{
			int result;
			string selectionWithId;
			string[] selectionArgsWithId;
			MiroviaUriMatcherCode miroviaUriMatcherCode = uriMatcher.Match(uri);
			switch (miroviaUriMatcherCode)
			{
				case MiroviaUriMatcherCode.AllChapters:
				case MiroviaUriMatcherCode.OneChapter:
					throw new InvalidOperationException("Chapter delete not supported");
				case MiroviaUriMatcherCode.AllVerses:
				case MiroviaUriMatcherCode.OneVerse:
					throw new InvalidOperationException("Verse delete not supported");
				case MiroviaUriMatcherCode.AllTranslations:
				case MiroviaUriMatcherCode.AllBooks:
				case MiroviaUriMatcherCode.AllTexts:
				case MiroviaUriMatcherCode.AllApps:
				case MiroviaUriMatcherCode.AllPassagePicks:
				case MiroviaUriMatcherCode.AllAppPassagePicks:
					result = database.WritableDatabase.Delete(
						CollectionNames[miroviaUriMatcherCode], selection, selectionArgs);
					break;
				case MiroviaUriMatcherCode.OneTranslation:
				case MiroviaUriMatcherCode.OneBook:
				case MiroviaUriMatcherCode.OneText:
				case MiroviaUriMatcherCode.OneApp:
				case MiroviaUriMatcherCode.OnePassagePick:
				case MiroviaUriMatcherCode.OneAppPassagePick:
					AddIdToSelection(uri.LastPathSegment, selection, selectionArgs,
						out selectionWithId, out selectionArgsWithId);
					result = database.WritableDatabase.Delete(
						CollectionNames[miroviaUriMatcherCode], selectionWithId, selectionArgsWithId);
					break;
				default:
					throw new ArgumentException(string.Format("Invalid delete URI {0}", uri));
			}
			Context.ContentResolver.NotifyChange(uri, null);
			return result;
		}

		// The range test relies on the enum's declaration order: AllTranslations is 0 and
		// OneAppPassagePick is 15. NoMatch is -1, so an unmatched URI falls outside the range and
		// throws. A new code placed after OneAppPassagePick would need this bound widened and a
		// MimeTypes entry, or it is rejected or throws KeyNotFoundException.
		public override string GetType(global::Android.Net.Uri uri)
		{
			MiroviaUriMatcherCode code = uriMatcher.Match(uri);
			if (code >= MiroviaUriMatcherCode.AllTranslations && code <= MiroviaUriMatcherCode.OneAppPassagePick)
			{
				return MimeTypes[code];
			}
			throw new ArgumentException(string.Format("Unknown URI {0}", uri), nameof(uri));
		}

		// Uri matching

		static readonly Dictionary<MiroviaUriMatcherCode, string> CollectionNames =
			new Dictionary<MiroviaUriMatcherCode, string>()
			{
				{ MiroviaUriMatcherCode.AllTranslations, "translation" },
				{ MiroviaUriMatcherCode.OneTranslation, "translation" },
				{ MiroviaUriMatcherCode.AllBooks, "book" },
				{ MiroviaUriMatcherCode.OneBook, "book" },
				{ MiroviaUriMatcherCode.AllChapters, "chapter" },
				{ MiroviaUriMatcherCode.OneChapter, "chapter" },
				{ MiroviaUriMatcherCode.AllVerses, "verse" },
				{ MiroviaUriMatcherCode.OneVerse, "verse" },
				{ MiroviaUriMatcherCode.AllTexts, "text" },
				{ MiroviaUriMatcherCode.OneText, "text" },
				{ MiroviaUriMatcherCode.AllApps, "app" },
				{ MiroviaUriMatcherCode.OneApp, "app" },
				{ MiroviaUriMatcherCode.AllPassagePicks, "passage_pick" },
				{ MiroviaUriMatcherCode.OnePassagePick, "passage_pick" },
				{ MiroviaUriMatcherCode.AllAppPassagePicks, "app_passage_pick" },
				{ MiroviaUriMatcherCode.OneAppPassagePick, "app_passage_pick" },
			};

		// Holds one entry for each code in GetType's range, so the lookup there succeeds for every
		// code that passes the range test.
		static readonly Dictionary<MiroviaUriMatcherCode, string> MimeTypes =
			new Dictionary<MiroviaUriMatcherCode, string>()
			{
				{ MiroviaUriMatcherCode.AllTranslations, MiroviaSqlCpDatabase.TranslationConstants.AllTranslationsMimeType },
				{ MiroviaUriMatcherCode.OneTranslation, MiroviaSqlCpDatabase.TranslationConstants.OneTranslationMimeType },
				{ MiroviaUriMatcherCode.AllBooks, MiroviaSqlCpDatabase.BookConstants.AllBooksMimeType },
				{ MiroviaUriMatcherCode.OneBook, MiroviaSqlCpDatabase.BookConstants.OneBookMimeType },
				{ MiroviaUriMatcherCode.AllChapters, MiroviaSqlCpDatabase.ChapterConstants.AllChaptersMimeType },
				{ MiroviaUriMatcherCode.OneChapter, MiroviaSqlCpDatabase.ChapterConstants.OneChapterMimeType },
				{ MiroviaUriMatcherCode.AllVerses, MiroviaSqlCpDatabase.VerseConstants.AllVersesMimeType },
				{ MiroviaUriMatcherCode.OneVerse, MiroviaSqlCpDatabase.VerseConstants.OneVerseMimeType },
				{ MiroviaUriMatcherCode.AllTexts, MiroviaSqlCpDatabase.TextConstants.AllTextsMimeType },
				{ MiroviaUriMatcherCode.OneText, MiroviaSqlCpDatabase.TextConstants.OneTextMimeType },
				{ MiroviaUriMatcherCode.AllApps, MiroviaSqlCpDatabase.AppConstants.AllAppsMimeType },
				{ MiroviaUriMatcherCode.OneApp, MiroviaSqlCpDatabase.AppConstants.OneAppMimeType },
				{ MiroviaUriMatcherCode.AllPassagePicks, MiroviaSqlCpDatabase.PassagePickConstants.AllPassagePicksMimeType },
				{ MiroviaUriMatcherCode.OnePassagePick, MiroviaSqlCpDatabase.PassagePickConstants.OnePassagePickMimeType },
				{ MiroviaUriMatcherCode.AllAppPassagePicks, MiroviaSqlCpDatabase.AppPassagePickConstants.AllAppPassagePicksMimeType },
				{ MiroviaUriMatcherCode.OneAppPassagePick, MiroviaSqlCpDatabase.AppPassagePickConstants.OneAppPassagePickMimeType },
			};

		// Built once by the static initializer and shared by every provider instance in the
		// process.
		static MiroviaUriMatcher uriMatcher = BuildUriMatcher();

		// Each table is registered twice: a bare path for the whole collection and the path plus
		// "/#" for one row. Because "#" matches only digits, .../book/abc gets NoMatch and the
		// caller sees ArgumentException.
		static MiroviaUriMatcher BuildUriMatcher()
		{
			MiroviaUriMatcher matcher = new MiroviaUriMatcher(UriMatcher.NoMatch);
			// To test paths issue the command:
			// adb shell content query --uri content://com.sylavo.reader.MiroviaDataProvider/translation
			matcher.AddURI("com.sylavo.reader.MiroviaDataProvider",
				"translation", MiroviaUriMatcherCode.AllTranslations);
			matcher.AddURI("com.sylavo.reader.MiroviaDataProvider",
				"translation" + "/#", MiroviaUriMatcherCode.OneTranslation);
			matcher.AddURI("com.sylavo.reader.MiroviaDataProvider",
				"book", MiroviaUriMatcherCode.AllBooks);
			matcher.AddURI("com.sylavo.reader.MiroviaDataProvider",
				"book" + "/#", MiroviaUriMatcherCode.OneBook);
			matcher.AddURI("com.sylavo.reader.MiroviaDataProvider",
				"chapter", MiroviaUriMatcherCode.AllChapters);
			matcher.AddURI("com.sylavo.reader.MiroviaDataProvider",
				"chapter" + "/#", MiroviaUriMatcherCode.OneChapter);
			matcher.AddURI("com.sylavo.reader.MiroviaDataProvider",
				"verse", MiroviaUriMatcherCode.AllVerses);
			matcher.AddURI("com.sylavo.reader.MiroviaDataProvider",
				"verse" + "/#", MiroviaUriMatcherCode.OneVerse);
			matcher.AddURI("com.sylavo.reader.MiroviaDataProvider",
				"text", MiroviaUriMatcherCode.AllTexts);
			matcher.AddURI("com.sylavo.reader.MiroviaDataProvider",
				"text" + "/#", MiroviaUriMatcherCode.OneText);
			matcher.AddURI("com.sylavo.reader.MiroviaDataProvider",
				"app", MiroviaUriMatcherCode.AllApps);
			matcher.AddURI("com.sylavo.reader.MiroviaDataProvider",
				"app" + "/#", MiroviaUriMatcherCode.OneApp);
			matcher.AddURI("com.sylavo.reader.MiroviaDataProvider",
				"passage_pick", MiroviaUriMatcherCode.AllPassagePicks);
			matcher.AddURI("com.sylavo.reader.MiroviaDataProvider",
				"passage_pick" + "/#", MiroviaUriMatcherCode.OnePassagePick);
			matcher.AddURI("com.sylavo.reader.MiroviaDataProvider",
				"app_passage_pick", MiroviaUriMatcherCode.AllAppPassagePicks);
			matcher.AddURI("com.sylavo.reader.MiroviaDataProvider",
				"app_passage_pick" + "/#", MiroviaUriMatcherCode.OneAppPassagePick);
			return matcher;
		}

		// Merges the caller's filter with an _id equality test. The row id is bound as a parameter
		// rather than pasted into the SQL text.
		static void AddIdToSelection(string id, string selection, string[] selectionArgs,
			out string selectionWithId, out string[] selectionArgsWithId)
		{
			// With selection "book_id = ?", args ["3"] and id "7", the result is "(book_id = ?)
			// AND _id = ?" with args ["3", "7"]. The parentheses keep an OR in the caller's filter
			// from escaping the id test. With no selection the result is just "_id = ?".
			string selectionFormat = string.IsNullOrEmpty(selection) ? "{0} = ?" : "({1}) AND {0} = ?";
			selectionWithId = string.Format(selectionFormat, BaseColumns.Id, selection);
			// A null args array is treated as empty, so the id still becomes the only argument.
			if (selectionArgs != null)
			{
				selectionArgsWithId = selectionArgs;
			}
			else
			{
				selectionArgsWithId = new string[0];
			}
			// Array.Resize allocates a new array, so the caller's selectionArgs is left unchanged.
			// The id goes last to bind to the final "?" added by the format above.
			Array.Resize<string>(ref selectionArgsWithId, selectionArgsWithId.Length + 1);
			selectionArgsWithId[selectionArgsWithId.Length - 1] = id;
		}
	}
}
