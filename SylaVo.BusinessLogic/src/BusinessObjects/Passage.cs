/*
 * Represents a contiguous range of verses. It stores the Reference values at both ends and the
 * verse ids that Equals, hashing and the serialized id rely on. The constructor asks the
 * repository whether the range covers whole chapters and whole books, and GetRefText uses those
 * flags to shorten references such as "John 3". The static helpers sort and merge touching ranges,
 * turn a list of passages into an id string such as "10-15;20-21" and parse it back, and join
 * references for display. Verse text is loaded per translation and cached in two layers: GetTexts
 * holds the per-verse entities and GetText holds the joined string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SylaVo.DataAccess;
using SylaVo.DataAccess.Models.Entities;
using System.Text;
using System.Threading;

namespace SylaVo.BusinessLogic.BusinessObjects
{
    public class Passage
    {
        /// <summary>
        /// Verse ids of both ends. Passages are compared, ordered, serialized and loaded from the
        /// repository by these ids.
        /// </summary>
        private Int32 beginId;
        private Int32 endId;
        /// <summary>
        /// Per-verse text cache filled by GetTexts. It is valid only for the translation id in
        /// textsTranslationId.
        /// </summary>
        private Dictionary<Reference, TextEntity> texts;
        private Int32 textsTranslationId;

        /// <summary>
        /// With the default argument this is the single verse Genesis 1:1. With true it is Genesis
        /// 1:1 through Revelation 22:21.
        /// </summary>
        public Passage(bool wholeBible = false) : this(new Reference(Constants.Book.GENESIS, 1, 1), wholeBible ? new Reference(Constants.Book.REVELATION, 22, 21) : new Reference(Constants.Book.GENESIS, 1, 1))
        {
        }

        public Passage(Reference beginVerseRef, Reference endVerseRef)
        {
            if (beginVerseRef > endVerseRef) throw new ArgumentException("Beginning reference must be before ending reference", "beginVerseRef");
            this.Begin = beginVerseRef;
            this.beginId = this.Begin.Verse.Id;
            this.End = endVerseRef;
            this.endId = this.End.Verse.Id;
            // The range is a partial chapter when it starts past verse 1 or when the end chapter
            // has a verse after End.
            this.IsPartialChapter = this.Begin.Verse.Number != 1 || MiroviaRepository.AppSystemRepo.GetChapterVerse(this.End.Chapter, this.End.Verse.Number + 1) != null;
            // The range is a partial book when it is a partial chapter, starts past chapter 1, or
            // ends before the book's last chapter.
            this.IsPartialBook = this.IsPartialChapter || this.Begin.Chapter.Number != 1 || MiroviaRepository.AppSystemRepo.GetBookChapter(this.End.Book, this.End.Chapter.Number + 1) != null;
        }

        public Reference Begin { get; }

        public Reference End { get; }

        public bool IsPartialChapter { get; }

        public bool IsPartialBook { get; }

        // -------------------------------------------------------------------------
        // static Passage methods
        public static int GetHashCode(IEnumerable<Passage> passages)
        {
            // XOR of the member hashes, so order does not change the result and two equal passages
            // cancel each other.
            int result = 0;
            foreach (var passage in passages)
            {
                result ^= passage.GetHashCode();
            }
            return result;
        }

        public static string GetPassageId(IEnumerable<Passage> passages)
        {
            return String.Join(";", passages.Select(p => $"{p.beginId}-{p.endId}"));
        }

        public static IEnumerable<Passage> ParsePassageId(String passageId)
        {
            List<Passage> result = new List<Passage>();
            // A null id parses to an empty list. Each ';' part must have the form "beginId-endId",
            // or int.Parse throws.
            foreach (var pair in passageId?.Split(';') ?? Array.Empty<string>())
            {
                var idArr = pair.Split('-');
                var beginId = int.Parse(idArr[0]);
                var endId = int.Parse(idArr[1]);
                var begin = new Reference(MiroviaRepository.AppSystemRepo.GetVerse(beginId));
                var end = new Reference(MiroviaRepository.AppSystemRepo.GetVerse(endId));
                result.Add(new Passage(begin, end));
            }
            return result;
        }

        public static string GetRefText(IEnumerable<Passage> passages, TranslationEntity translationEntity, bool showAbbrev = true)
        {
            string prevRef = String.Empty;
            StringBuilder refSb = null;
            List<String> refs = new List<String>();

            foreach (String refText in passages.Select(p => p.GetRefText(translationEntity)))
            {
                // Splits each reference into a book name and a chapter/verse part. For "John 3:16"
                // the name is "John". For "1 John" the text after the last space is not a digit,
                // so the whole text counts as the name.
                var lastIndexOfSpace = refText.LastIndexOf(' ');
                if (lastIndexOfSpace == -1 || !Char.IsDigit(refText[lastIndexOfSpace + 1]))
                {
                    lastIndexOfSpace = refText.Length;
                }
                var name = refText.Substring(0, lastIndexOfSpace);
                // When the name repeats, only the chapter/verse part is appended. For example,
                // "John 3:16" then "John 3:18-20" gives "John 3:16, 3:18-20". A different name
                // starts a new group, and groups are joined with "; ".
                if (prevRef == name)
                {
                    refSb.Append(", " + refText.Substring(lastIndexOfSpace + 1));
                }
                else
                {
                    if (refSb != null) refs.Add(refSb.ToString());
                    refSb = new StringBuilder(refText);
                    prevRef = name;
                }
            }
            refs.Add(refSb.ToString());

            var result = String.Join("; ", refs);

            if (!showAbbrev) return result;
            return $"{result} ({translationEntity.Abbrev})";
        }

        public static Dictionary<Reference, TextEntity> GetTexts(IEnumerable<Passage> passages, TranslationEntity translationEntity)
        {
            var dict = new Dictionary<Reference, TextEntity>();
            foreach (var passage in passages)
            {
                foreach (var pair in passage.GetTexts(translationEntity))
                {
                    // Dictionary.Add throws if two passages share a verse, so the passages must
                    // not overlap, as in SortAndMerge output.
                    dict.Add(pair.Key, pair.Value);
                }
            }
            return dict;
        }

        public static IReadOnlyCollection<Passage> SortAndMerge(IEnumerable<Passage> passages)
        {
            var result = new List<Passage>();
            if (passages != null && passages.Any())
            {
                // Sorting by begin id lets each passage be compared only with the range built so
                // far. For ids 10-12, 13-15 and 20-21 the result is 10-15 and 20-21.
                var passageSublist = passages.OrderBy(p => p.Begin.Verse.Id).ToList();

                Passage prevPassage = null;
                foreach (var passage in passageSublist)
                {
                    if (prevPassage?.Touching(passage) == true)
                    {
                        prevPassage = prevPassage.Merge(passage);
                    }
                    else
                    {
                        if (prevPassage != null) result.Add(prevPassage);
                        prevPassage = passage;
                    }
                }
                // Adds the last range still open, which no later passage closed.
                result.Add(prevPassage);
            }

            return result;
        }

        // -------------------------------------------------------------------------
        // non-static Passage methods
        public ReadOnlyCollection<VerseEntity> GetVerses()
        {
            return MiroviaRepository.AppSystemRepo.GetVerses(this.beginId, this.endId);
        }

        public String GetTextAndRef(TranslationEntity translation)
        {
            // Text wrapped at 40 characters, then a blank line, then the reference.
            return $"{Helpers.GetMultilineText(this.GetText(translation), 40)}\n\n{this.GetRefText(translation)}";
        }

        /// <summary>
        /// Joined-text cache for GetText, keyed by textTranslationId.
        /// </summary>
        private string text = String.Empty;
        private Int32 textTranslationId;

        public String GetText(TranslationEntity translationEntity, Action<int> updateProgress = null, CancellationToken token = default)
        {
            // Rebuilds when nothing is cached or the translation id differs. A cache hit calls no
            // repository method, so it reports 100 right away.
            if (String.IsNullOrEmpty(this.text) || this.textTranslationId != translationEntity?.Id)
            {
                // Built once per translation and cached. Verses without text in the translation
                // are skipped, and each verse is written as its number, a space, its text and a
                // space.
                this.text = this.GetTexts(translationEntity, updateProgress, token).Where(e => e.Value != null).OrderBy(e => e.Key).Aggregate(String.Empty, (acc, next) => $"{acc}{next.Key.Verse.Number} {next.Value.Text} ");
                this.textTranslationId = translationEntity.Id;
            }
            else
            {
                updateProgress?.Invoke(100);
            }

            return this.text;
        }

        public Dictionary<Reference, TextEntity> GetTexts(TranslationEntity translationEntity, Action<int> updateProgress = null, CancellationToken token = default)
        {
            if (translationEntity == null)
            {
                throw new ArgumentNullException(nameof(translationEntity));
            }
            if (this.texts == null || this.textsTranslationId != translationEntity.Id)
            {
                var entities = MiroviaRepository.AppSystemRepo.GetVerses(this.beginId, this.endId);
                // Assumes GetVerses returns one entity for each id from beginId to endId, in
                // order. For ids 10-12, num is 3.
                var num = this.endId - this.beginId + 1;
                var results = new Dictionary<Reference, TextEntity>(num);
                for (int i = 0; i < num; i++)
                {
                    token.ThrowIfCancellationRequested();
                    var refVerse = entities[i];
                    results[new Reference(refVerse)] = refVerse.GetText(translationEntity);
                    // Reports progress before each verse is finished. With num = 4 that gives 0,
                    // 25, 50 and 75, and the call after the loop sends 100.
                    updateProgress?.Invoke(100 * i / num);
                }
                this.texts = results;
                this.textsTranslationId = translationEntity.Id;
            }
            updateProgress?.Invoke(100);

            return this.texts;
        }

        public String GetRefText(TranslationEntity translationEntity)
        {
            var beginBook = this.Begin.GetBook(translationEntity);
            var result = new StringBuilder(beginBook.Name);
            // A whole book shows only its name. A whole chapter adds the chapter number. A partial
            // chapter adds ":verse" as well.
            if (this.IsPartialBook)
            {
                result.Append($" {this.Begin.Chapter.Number}");
                if (this.IsPartialChapter)
                {
                    result.Append($":{this.Begin.Verse.Number}");
                }
            }
            if (!this.Begin.Equals(this.End))
            {
                var endBook = this.End.GetBook(translationEntity);
                // Within one book the end part shows only what changed. John 3:16 to 3:18 gives
                // "John 3:16-18", and whole chapters 3 to 5 give "John 3-5". A single whole
                // chapter adds nothing.
                if (beginBook == endBook)
                {
                    if (this.IsPartialBook)
                    {
                        if (this.Begin.Chapter == this.End.Chapter)
                        {
                            if (this.IsPartialChapter)
                            {
                                result.Append($"-{this.End.Verse.Number}");
                            }
                        }
                        else
                        {
                            if (this.IsPartialChapter)
                            {
                                result.Append($"-{this.End.Chapter.Number}:{this.End.Verse.Number}");
                            }
                            else
                            {
                                result.Append($"-{this.End.Chapter.Number}");
                            }
                        }
                    }
                }
                else
                {
                    if (this.IsPartialBook)
                    {
                        if (this.IsPartialChapter)
                        {
                            result.Append($"-{endBook.Name} {this.End.Chapter.Number}:{this.End.Verse.Number}");
                        }
                        else
                        {
                            result.Append($"-{endBook.Name} {this.End.Chapter.Number}");
                        }
                    }
                    else
                    {
                        // Whole books across book boundaries show only the end book's name, as in
                        // "Genesis-Exodus".
                        result.Append($"-{endBook.Name}");
                    }
                }
            }
            return result.ToString();
        }

        public bool Touching(Passage passage)
        {
            // True when the ranges overlap or are adjacent. 10-12 touches 13-15 because 12 + 1 >=
            // 13, but 10-12 does not touch 14-15.
            return this.endId + 1 >= passage.beginId && this.beginId <= passage.endId + 1;
        }

        public Passage Merge(Passage passage)
        {
            var newBegin = this.Begin;
            var newEnd = this.End;

            // An equal passage yields a copy with the same ends. Otherwise the result spans the
            // smaller begin and the larger end.
            if (!this.Equals(passage))
            {
                if (!this.Touching(passage))
                {
                    throw new InvalidOperationException("Passages must be touching");
                }

                if (this.beginId > passage.beginId)
                {
                    newBegin = passage.Begin;
                }
                if (this.endId < passage.endId)
                {
                    newEnd = passage.End;
                }
            }

            return new Passage(newBegin, newEnd);
        }

        public Passage GetBeginEntireChapter()
        {
            var chapter = this.Begin.Chapter;
            // Returns the whole chapter that contains Begin, from its first verse to its last.
            return new Passage(new Reference(chapter.Verses.First()), new Reference(chapter.Verses.Last()));
        }

        public Passage GetEndEntireChapter()
        {
            var chapter = this.End.Chapter;
            return new Passage(new Reference(chapter.Verses.First()), new Reference(chapter.Verses.Last()));
        }

        public Passage GetPrevChapter()
        {
            if (this.IsPartialChapter) throw new InvalidOperationException("Passage must be entire chapter");
            // Moves by chapter Id, so it relies on consecutive chapter ids. For a multi-chapter
            // range, this is the chapter before Begin's chapter.
            var chapter = MiroviaRepository.AppSystemRepo.GetChapter(this.Begin.Chapter.Id - 1);
            return new Passage(new Reference(chapter.Verses.First()), new Reference(chapter.Verses.Last()));
        }

        public Passage GetNextChapter()
        {
            if (this.IsPartialChapter) throw new InvalidOperationException("Passage must be entire chapter");
            // For a multi-chapter range, this is the chapter after End's chapter.
            var chapter = MiroviaRepository.AppSystemRepo.GetChapter(this.End.Chapter.Id + 1);
            return new Passage(new Reference(chapter.Verses.First()), new Reference(chapter.Verses.Last()));
        }

        // -------------------------------------------------------------------------
        // object methods
        public override bool Equals(object obj)
        {
            // Equality depends only on the two verse ids, not on the cached texts.
            return obj is Passage p && p.beginId.Equals(this.beginId) && p.endId.Equals(this.endId);
        }

        public override int GetHashCode()
        {
            return (this.beginId << 16 | this.endId).GetHashCode();
        }
    }
}
