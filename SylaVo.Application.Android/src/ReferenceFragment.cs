/*
 * Lets the user pick a book, chapter and verse with three cascading spinners over one
 * translation's books. The creation arguments carry the translation id and the starting reference.
 * The view step loads the translation and seeds a ReferenceBuilder, which holds the current
 * reference. Picking a book refills the chapter spinner, picking a chapter refills the verse
 * spinner, and a changed verse raises ReferenceChanged. On resume, the builder's reference is
 * reapplied to rebuild all three adapters.
 */
using System;

using Android.OS;
using Android.Views;
using Android.Widget;
using SylaVo.BusinessLogic.BusinessObjects;
using static SylaVo.BusinessLogic.Constants;
using SylaVo.DataAccess;
using SylaVo.DataAccess.Models.Entities;

using System.Collections.Generic;
using System.Linq;

namespace SylaVo.Application.Android
{
	public class ReferenceFragment : MiroviaAppFragment
	{
		/// <summary>
		/// Bundle keys that NewInstance uses to store the arguments and OnErrorShowingCreateView
		/// uses to read them back.
		/// </summary>
		const string TranslationIdKey = "TRANSLATION_ID";
		const string BookNumberKey = "BOOK_NUMBER";
		const string ChapterNumberKey = "CHAPTER_NUMBER";
		const string VerseNumberKey = "VERSE_NUMBER";
		
		TranslationEntity translationEntity;
		ReferenceBuilder refBuilder;
		
		Spinner lstBook, lstChapter, lstVerse;
		
		public event EventHandler ReferenceChanged;
		
		public ReferenceFragment() {}
		
		public static ReferenceFragment NewInstance(TranslationEntity translation, Book book, int chapterNumber, int verseNumber)
		{
			var fragment = new ReferenceFragment();
			var args = new Bundle();
			args.PutInt(TranslationIdKey, translation.Id);
			args.PutInt(BookNumberKey, (int)book);
			args.PutInt(ChapterNumberKey, chapterNumber);
			args.PutInt(VerseNumberKey, verseNumber);
			fragment.Arguments = args;
			return fragment;
		}
		
		/// <summary>
		/// Drops the translation, builder and spinners along with the view. Until the view is
		/// recreated, GetReference returns null and OnErrorShowingResume does nothing.
		/// </summary>
		public override void OnDestroyView()
		{
			base.OnDestroyView();
			translationEntity = null;
			refBuilder = null;
			lstBook = lstChapter = lstVerse = null;
		}
		
		public Reference GetReference() => refBuilder?.GetReference();
		
		/// <summary>
		/// Rebuilds the book adapter, writes the value into the builder, then selects and refills
		/// each level from the top down. Each spinner's adapter is only filled after the level
		/// above it is set, so the order matters. A null value gives the default book and no
		/// chapter or verse, so all the selection steps are skipped.
		/// </summary>
		public void SetReference(Reference value)
		{
			PrepareBooks();
			var book = value?.Book ?? default(Book);
			var chapter = value?.Chapter;
			var verse = value?.Verse;
			refBuilder?.SetBook(book);
			refBuilder?.SetChapter(chapter);
			refBuilder?.SetVerse(verse);
			if (book != default(Book))
			{
				// A book's position is its place in the translation's book list, which may lack
				// books. Chapter and verse numbers start at 1, so chapter 3 is position 2. Passing
				// false skips the selection animation.
				lstBook.SetSelection(translationEntity.Books.TakeWhile(b => b.Book != book).Count(), false);
				PopulateChapterSpinner();
			}
			if (chapter != null)
			{
				lstChapter.SetSelection(chapter.Number - 1, false);
				PopulateVerseSpinner();
			}
			if (verse != null) lstVerse.SetSelection(verse.Number - 1, false);
		}
		
		protected override View OnErrorShowingCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.Reference, container, false) as LinearLayout;
			// Without the arguments that NewInstance supplies, creation fails here rather than
			// later with missing data.
			if (Arguments == null) throw new System.InvalidOperationException("No ReferenceFragment arguments");
			translationEntity = MiroviaRepository.AppSystemRepo.GetTranslation(Arguments.GetInt(TranslationIdKey));
			refBuilder = new ReferenceBuilder((Book)Arguments.GetInt(BookNumberKey), Arguments.GetInt(ChapterNumberKey), Arguments.GetInt(VerseNumberKey));
			// The layout's first three children are taken as the book, chapter and verse spinners,
			// in that order.
			lstBook = view.GetChildAt(0) as Spinner;
			// Handlers are wrapped so an exception is shown in a dialog when the host is an
			// MiroviaAppActivity; otherwise it is rethrown.
			lstBook.ItemSelected += MiroviaAppActivity.OnErrorShowingEvent<AdapterView.ItemSelectedEventArgs>(Context, LstBook_ItemSelected);
			lstChapter = view.GetChildAt(1) as Spinner;
			lstChapter.ItemSelected += MiroviaAppActivity.OnErrorShowingEvent<AdapterView.ItemSelectedEventArgs>(Context, LstChapter_ItemSelected);
			lstVerse = view.GetChildAt(2) as Spinner;
			lstVerse.ItemSelected += MiroviaAppActivity.OnErrorShowingEvent<AdapterView.ItemSelectedEventArgs>(Context, LstVerse_ItemSelected);
			return view;
		}
		
		/// <summary>
		/// Reapplying the builder's reference restores the spinners' contents and positions after
		/// the view has been rebuilt.
		/// </summary>
		protected override void OnErrorShowingResume()
		{
			if (translationEntity != null) SetReference(refBuilder.GetReference());
		}
		
		protected virtual void OnReferenceChanged(EventArgs e)
		{
			ReferenceChanged?.Invoke(this, e);
		}
		
		/// <summary>
		/// Fills the book spinner with the translation's book names in list order, so a spinner
		/// position maps straight back to the same book.
		/// </summary>
		void PrepareBooks()
		{
			var booksList = new List<string>(translationEntity.Books.Select(b => b.Name));
			var adapter = new ArrayAdapter(View.Context, Resource.Layout.SpinnerItem, booksList);
			lstBook.Adapter = adapter;
			
			Book? selected = refBuilder?.GetBook();
			// Uses the book's place in the list, as LstBook_ItemSelected reads it back.
			if (selected != default(Book)) lstBook.SetSelection(translationEntity.Books.TakeWhile(b => b.Book != selected).Count(), false);
		}
		
		void LstBook_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			var book = translationEntity.Books.ElementAt(e.Position).Book;
			// Only a different book resets the chapter list, so reselecting the same book keeps
			// the chapter already chosen.
			if (refBuilder.GetBook() != book)
			{
				refBuilder.SetBook(book);
				PopulateChapterSpinner();
			}
		}
		
		void PopulateChapterSpinner()
		{
			// A book absent from the translation gives a null count, and the null adapter then
			// empties the chapter spinner. A count of 3 lists "1", "2" and "3".
			var count = translationEntity.GetBook(refBuilder.GetBook())?.Chapters.Count;
			ArrayAdapter adapter = null;
			if (count != null)
				adapter = new ArrayAdapter(View.Context, Resource.Layout.SpinnerItem, Enumerable.Range(1, count.Value).Select(x => x.ToString()).ToList());
			lstChapter.Adapter = adapter;
		}
		
		void LstChapter_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			// Spinner positions start at 0 and chapters at 1, so position 0 is chapter 1.
			var chapter = e.Position + 1;
			if (refBuilder.GetChapter()?.Number != chapter)
			{
				refBuilder.SetChapter(chapter);
				PopulateVerseSpinner();
			}
		}
		
		void PopulateVerseSpinner()
		{
			// The verse count comes from the chapter the builder holds after SetChapter. With no
			// chapter set, the verse spinner is emptied.
			var count = refBuilder.GetChapter()?.Verses.Count;
			ArrayAdapter adapter = null;
			if (count != null)
				adapter = new ArrayAdapter(View.Context, Resource.Layout.SpinnerItem, Enumerable.Range(1, count.Value).Select(x => x.ToString()).ToList());
			lstVerse.Adapter = adapter;
		}
		
		/// <summary>
		/// ReferenceChanged is raised only here, and only when the selected verse number differs
		/// from the builder's current verse.
		/// </summary>
		void LstVerse_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			var verse = e.Position + 1;
			if (refBuilder.GetVerse()?.Number != verse)
			{
				refBuilder.SetVerse(verse);
				OnReferenceChanged(new EventArgs());
			}
		}
	}
}
