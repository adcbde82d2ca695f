/*
 * Holds shared names and book identities: storage collection names, fixed book and verse counts,
 * an enum of the books in canonical order, and a table from OSIS book abbreviations to that enum.
 * Entities cast stored book numbers to Book, so the enum order is what ties a number to a book.
 */
using System.Collections.Generic;

namespace SylaVo.BusinessLogic
{
    public static class Constants
    {
        /// <summary>
        /// Collection names, one per record kind the database interface handles: translations,
        /// books, chapters, verses, texts, apps, passage picks and the app-to-pick link.
        /// </summary>
        public const string TranslationCollectionName = "translation";
        public const string BookCollectionName = "book";
        public const string ChapterCollectionName = "chapter";
        public const string VerseCollectionName = "verse";
        public const string TextCollectionName = "text";
        public const string AppCollectionName = "app";
        public const string PassagePickCollectionName = "passage_pick";
        public const string AppPassagePickCollectionName = "app_passage_pick";
        /// <summary>
        /// Matches the 66 enum members after INVALID, so valid book numbers run from 1 to 66.
        /// </summary>
        public static int NumBooks { get { return 66; } }
        public static int NumVerses { get { return 31102; } }

        /// <summary>
        /// Member order is significant: values are assigned from 0 upward, and stored book numbers
        /// are cast to this type, so inserting or reordering a member would change which book every
        /// stored number means.
        /// </summary>
        public enum Book
        {
            /// <summary>
            /// Value 0; placed first so GENESIS is 1 and numbering starts at one.
            /// </summary>
            INVALID,
            GENESIS,
            EXODUS,
            LEVITICUS,
            NUMBERS,
            DEUTERONOMY,
            JOSHUA,
            JUDGES,
            RUTH,
            I_SAMUEL,
            II_SAMUEL,
            I_KINGS,
            II_KINGS,
            I_CHRONICLES,
            II_CHRONICLES,
            EZRA,
            NEHEMIAH,
            ESTHER,
            JOB,
            PSALMS,
            PROVERBS,
            ECCLESIASTES,
            SONG_OF_SOLOMON,
            ISAIAH,
            JEREMIAH,
            LAMENTATIONS,
            EZEKIEL,
            DANIEL,
            HOSEA,
            JOEL,
            AMOS,
            OBADIAH,
            JONAH,
            MICAH,
            NAHUM,
            HABAKKUK,
            ZEPHANIAH,
            HAGGAI,
            ZECHARIAH,
            MALACHI,
            /// <summary>
            /// MATTHEW is 40, because the 39 books from GENESIS through MALACHI take 1 to 39.
            /// </summary>
            MATTHEW,
            MARK,
            LUKE,
            JOHN,
            ACTS,
            ROMANS,
            I_CORINTHIANS,
            II_CORINTHIANS,
            GALATIANS,
            EPHESIANS,
            PHILIPPIANS,
            COLOSSIANS,
            I_THESSALONIANS,
            II_THESSALONIANS,
            I_TIMOTHY,
            II_TIMOTHY,
            TITUS,
            PHILEMON,
            HEBREWS,
            JAMES,
            I_PETER,
            II_PETER,
            I_JOHN,
            II_JOHN,
            III_JOHN,
            JUDE,
            /// <summary>
            /// REVELATION is 66, equal to NumBooks.
            /// </summary>
            REVELATION
        }

        /// <summary>
        /// Maps each of the 66 OSIS abbreviations to its enum member, and INVALID has no key. Keys
        /// use the default case-sensitive string comparer, so "Gen" resolves but "gen" does not.
        /// Indexing with an unknown key throws KeyNotFoundException, while TryGetValue returns
        /// false instead.
        /// </summary>
        public static Dictionary<string, Book> OsisBooks { get; } = new Dictionary<string, Book>
        {
            { "Gen", Book.GENESIS },
            { "Exod", Book.EXODUS },
            { "Lev", Book.LEVITICUS },
            { "Num", Book.NUMBERS },
            { "Deut", Book.DEUTERONOMY },
            { "Josh", Book.JOSHUA },
            { "Judg", Book.JUDGES },
            { "Ruth", Book.RUTH },
            { "1Sam", Book.I_SAMUEL },
            { "2Sam", Book.II_SAMUEL },
            { "1Kgs", Book.I_KINGS },
            { "2Kgs", Book.II_KINGS },
            { "1Chr", Book.I_CHRONICLES },
            { "2Chr", Book.II_CHRONICLES },
            { "Ezra", Book.EZRA },
            { "Neh", Book.NEHEMIAH },
            { "Esth", Book.ESTHER },
            { "Job", Book.JOB },
            { "Ps", Book.PSALMS },
            { "Prov", Book.PROVERBS },
            { "Eccl", Book.ECCLESIASTES },
            { "Song", Book.SONG_OF_SOLOMON },
            { "Isa", Book.ISAIAH },
            { "Jer", Book.JEREMIAH },
            { "Lam", Book.LAMENTATIONS },
            { "Ezek", Book.EZEKIEL },
            { "Dan", Book.DANIEL },
            { "Hos", Book.HOSEA },
            { "Joel", Book.JOEL },
            { "Amos", Book.AMOS },
            { "Obad", Book.OBADIAH },
            { "Jonah", Book.JONAH },
            { "Mic", Book.MICAH },
            { "Nah", Book.NAHUM },
            { "Hab", Book.HABAKKUK },
            { "Zeph", Book.ZEPHANIAH },
            { "Hag", Book.HAGGAI },
            { "Zech", Book.ZECHARIAH },
            { "Mal", Book.MALACHI },
            { "Matt", Book.MATTHEW },
            { "Mark", Book.MARK },
            { "Luke", Book.LUKE },
            { "John", Book.JOHN },
            { "Acts", Book.ACTS },
            { "Rom", Book.ROMANS },
            { "1Cor", Book.I_CORINTHIANS },
            { "2Cor", Book.II_CORINTHIANS },
            { "Gal", Book.GALATIANS },
            { "Eph", Book.EPHESIANS },
            { "Phil", Book.PHILIPPIANS },
            { "Col", Book.COLOSSIANS },
            { "1Thess", Book.I_THESSALONIANS },
            { "2Thess", Book.II_THESSALONIANS },
            { "1Tim", Book.I_TIMOTHY },
            { "2Tim", Book.II_TIMOTHY },
            { "Titus", Book.TITUS },
            { "Phlm", Book.PHILEMON },
            { "Heb", Book.HEBREWS },
            { "Jas", Book.JAMES },
            { "1Pet", Book.I_PETER },
            { "2Pet", Book.II_PETER },
            { "1John", Book.I_JOHN },
            { "2John", Book.II_JOHN },
            { "3John", Book.III_JOHN },
            { "Jude", Book.JUDE },
            { "Rev", Book.REVELATION }
        };
    }
}
