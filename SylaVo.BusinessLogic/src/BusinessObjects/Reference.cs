/*
 * Identifies one verse by book, chapter and verse entity, and compares and orders references only
 * through that verse entity. Construction either walks up from a given verse to its chapter and
 * book, or resolves a chapter through the statically imported repository and then a verse within
 * it. Names and text need a translation passed on each call, since only the book enum is stored.
 */
using System;
using SylaVo.DataAccess.Models.Entities;
using static SylaVo.DataAccess.MiroviaRepository;

namespace SylaVo.BusinessLogic.BusinessObjects
{
    public class Reference : IComparable
    {
        public Reference(VerseEntity referenceVerse)
        {
            Verse = referenceVerse;
            Chapter = Verse?.Chapter;
            // If the verse or its chapter is null, Book falls back to the enum's default value
            // instead of throwing.
            Book = Chapter?.Book ?? default(Constants.Book);
        }

        public Reference(Constants.Book book, int chapterNumber, int verseNumber)
        {
            Book = book;

            // The chapter must be resolved first, because the verse is looked up within it on the
            // next line.
            Chapter = AppSystemRepo.GetBookChapter(Book, chapterNumber);
            Verse = Chapter.GetVerse(verseNumber);
        }

        public Constants.Book Book { get; }
        public ChapterEntity Chapter { get; }
        public VerseEntity Verse { get; }

        public static bool operator ==(Reference left, Reference right)
        {
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);

            return left.Equals(right);
        }

        public static bool operator !=(Reference left, Reference right)
        {
            return !(left == right);
        }

        public static bool operator <(Reference left, Reference right)
        {
            // Null sorts before any non-null reference, so null < x is true, but null < null is
            // false.
            return !ReferenceEquals(left, null) ? left.CompareTo(right) < 0 : !ReferenceEquals(right, null);
        }

        public static bool operator <=(Reference left, Reference right)
        {
            // A null left side is less than or equal to anything, consistent with null sorting
            // first.
            return ReferenceEquals(left, null) || left.CompareTo(right) <= 0;
        }

        public static bool operator >(Reference left, Reference right)
        {
            // A null left side is never greater.
            return !ReferenceEquals(left, null) && left.CompareTo(right) > 0;
        }

        public static bool operator >=(Reference left, Reference right)
        {
            return !ReferenceEquals(left, null) ? left.CompareTo(right) >= 0 : ReferenceEquals(right, null);
        }

        public BookEntity GetBook(TranslationEntity translationEntity)
        {
            return translationEntity.GetBook(Book);
        }

        public string GetText(TranslationEntity translationEntity)
        {
            return Verse.GetText(translationEntity).Text;
        }

        /// <summary>
        /// With showAbbrev set, the translation abbreviation is appended after the chapter:verse
        /// pair.
        /// </summary>
        public string ToString(TranslationEntity translationEntity, bool showAbbrev = true)
        {
            return showAbbrev
                ? $"{GetBook(translationEntity).Name} {Chapter.Number}:{Verse.Number} {translationEntity.Abbrev}"
                : $"{GetBook(translationEntity).Name} {Chapter.Number}:{Verse.Number}";
        }

        public override bool Equals(object obj)
        {
            var reference = obj as Reference;

            // Only Verse is compared, so Book and Chapter take no part in equality.
            return !ReferenceEquals(reference, null) && reference.Verse.Equals(Verse);
        }

        public override int GetHashCode()
        {
            // Hashing on Verse alone keeps hash codes consistent with Equals.
            return Verse.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            // Any instance sorts after null, matching the operators above.
            if (ReferenceEquals(obj, null))
                return 1;

            Reference otherReference = obj as Reference;
            if (ReferenceEquals(otherReference, null))
                throw new ArgumentException(@"Must be a Reference", nameof(obj));

            // Ordering is delegated entirely to the verse entity's own comparison.
            return Verse.CompareTo(otherReference.Verse);
        }
    }
}
