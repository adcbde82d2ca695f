/*
 * Keeps the reader app's shared state in one process-wide instance that Initialize creates under a
 * lock and AppManager exposes. AddTranslationAsync downloads an OSIS XML document, registers the
 * translation, then writes books, chapters, verses and texts in per-book batches through the
 * repository, and removes the translation again if any step fails. NavPrev and NavNext work on a
 * private copy of the selected passages, which is written back to the base selection only when
 * ClearIsNavigating ends navigation. SearchAndGetSearchResults parses SearchQuery, fetches
 * matching texts inside SearchRange and returns one tuple per hit, reporting progress and
 * honouring cancellation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using SylaVo.BusinessLogic.BLL;
using SylaVo.BusinessLogic.BusinessObjects;
using SylaVo.DataAccess;
using SylaVo.DataAccess.Models.Entities;
using SylaVo.DataAccess.TextQueryParser;

namespace SylaVo.BusinessLogic.Reader
{
	public class ReaderManager : MiroviaAppManager
	{
		public const string ReaderAppName = "Reader";
		private static readonly object ManagerLock = new object();

		/// <summary>
		/// Fallback names, used when an OSIS book carries no short title.
		/// </summary>
		private readonly IDictionary<Constants.Book, string> bookNames;
		private bool isNavigating;
		/// <summary>
		/// Holds the selection while navigating, so stepping between chapters leaves the base
		/// selection untouched.
		/// </summary>
		private IReadOnlyCollection<Passage> selectedPassages;
		private CancellationTokenSource searchCts;

		public Passage SearchRange { get; set; } = new Passage(true);

		private ReaderManager(string package, IDictionary<Constants.Book, string> defaultBookNames) : base(package)
		{
			bookNames = defaultBookNames;
		}

		public static ReaderManager AppManager { get; private set; }

		public override string AppName => ReaderAppName;

		public override IReadOnlyCollection<Passage> SelectedPassages
		{
			// Both the getter and the setter route to the private copy while navigating, and to
			// the base selection otherwise.
			get => IsNavigating ? selectedPassages : base.SelectedPassages;
			set
			{
				if (!isNavigating)
				{
					base.SelectedPassages = value;
				}
				else
				{
					selectedPassages = value;
				}
			}
		}

		public CancellationTokenSource SearchCts
		{
			get => searchCts;
			set
			{
				// Assigning a new source cancels the previous search first, so only the newest
				// search keeps running. Assigning null cancels the current search without starting
				// another.
				searchCts?.Cancel();
				searchCts = value;
			}
		}

		public string SearchQuery { get; set; }

		public bool SearchAdvanced { get; set; }

		private bool IsNavigating
		{
			get => isNavigating;
			set
			{
				// Entering navigation snapshots the base selection, and leaving copies the
				// snapshot back. Setting the same value again copies nothing.
				if (value && !isNavigating)
				{
					selectedPassages = base.SelectedPassages.ToList();
				}
				else if (!value && isNavigating)
				{
					base.SelectedPassages = selectedPassages.ToList();
				}

				isNavigating = value;
			}
		}

		public static void Initialize(string package, IDictionary<Constants.Book, string> defaultBookNames)
		{
			lock (ManagerLock)
			{
				// The ??= means later calls keep the first instance and ignore their arguments.
				AppManager ??= new ReaderManager(package, defaultBookNames);
			}
		}

		public async Task AddTranslationAsync(Uri osisUrl, Action<int, string> updateProgress = null)
		{
			using (var client = new HttpClient())
			{
				using var response = await client.GetAsync(osisUrl);
				// A failed download is reported before any parsing or writing starts.
				if (!response.IsSuccessStatusCode)
				{
					throw new ArgumentException($"Failed to get OSIS data from URL {osisUrl}");
				}

				using var stream = await response.Content.ReadAsStreamAsync();

				var ns = XNamespace.Get("http://www.bibletechnologies.net/2003/OSIS/namespace");
				var osisText = ns + "osisText";
				var header = ns + "header";
				var work = ns + "work";
				var title = ns + "title";
				var identifier = ns + "identifier";
				var description = ns + "description";
				var div = ns + "div";
				var chapter = ns + "chapter";
				var verse = ns + "verse";

				const string osisIdAttribute = "osisID";
				const string osisShortTitleAttribute = "short";

				TranslationEntity newTranslationEntity = null;

				try
				{
					// A missing osisText, header, work, title or identifier element throws inside
					// the try, and the catch wraps it. Only description may be absent.
					var data = XElement.Load(stream).Element(osisText);
					var workData = data.Element(header).Element(work);
					var titleElement = workData.Element(title);
					var identifierElement = workData.Element(identifier);
					var descriptionElement = workData.Element(description);

					newTranslationEntity = MiroviaRepository.AppSystemRepo.AddTranslation(titleElement.Value, identifierElement.Value.ToUpper(),
						descriptionElement?.Value, osisUrl);

					// This first pass resolves every book name before any rows are written. An
					// unknown osisID throws here. The local dictionary shadows the field, so the
					// defaults are read through this.
					var bookNames = new Dictionary<Constants.Book, string>();
					// Whether chapter 1 exists decides between creating the shared chapter and
					// verse rows and reusing those already stored.
					var chaptersExist = MiroviaRepository.AppSystemRepo.GetChapter(1) != null;
					foreach (var bookData in data.Elements(div))
					{
						var osisBookId = bookData.Attribute(osisIdAttribute).Value;
						var book = Constants.OsisBooks[osisBookId];
						var bookTitleData = bookData.Element(title);
						var bookName =
							bookTitleData == null || !bookTitleData.Attributes().Any(a => a.Name == osisShortTitleAttribute)
								? this.bookNames[book]
								: bookTitleData.Attribute(osisShortTitleAttribute).Value;
						bookNames[book] = bookName;
					}

					// Both counters run across the whole document. chapterId is passed to AddVerse
					// as the chapter ID, so the code relies on new chapters being numbered from 1
					// in the order they are added.
					var chapterId = 0;
					var verseId = 0;

					updateProgress?.Invoke(0, newTranslationEntity.Name);

					if (!chaptersExist)
					{
						foreach (var bookData in data.Elements(div))
						{
							MiroviaRepository.AppSystemRepo.BeginBatch();
							var osisBookId = bookData.Attribute(osisIdAttribute).Value;
							var book = Constants.OsisBooks[osisBookId];
							MiroviaRepository.AppSystemRepo.AddBook(newTranslationEntity, book, bookNames[book]);
							foreach (var chapterData in bookData.Elements(chapter))
							{
								// An osisID such as "Gen.1" splits into two parts, and part 1
								// gives chapter 1.
								var c = int.Parse(chapterData.Attribute(osisIdAttribute).Value.Split('.')[1]);
								MiroviaRepository.AppSystemRepo.AddChapter(book, c);
								chapterId++;
								foreach (var verseData in chapterData.Elements(verse))
								{
									// "Gen.1.3" gives verse 3. Verses numbered 0 or below are
									// skipped and do not advance verseId.
									var v = int.Parse(verseData.Attribute(osisIdAttribute).Value.Split('.')[2]);
									if (v <= 0)
									{
										continue;
									}

									MiroviaRepository.AppSystemRepo.AddVerse(chapterId, v);
									verseId++;
									MiroviaRepository.AppSystemRepo.AddText(newTranslationEntity, verseId, verseData.Value);
								}
							}

							MiroviaRepository.AppSystemRepo.CommitBatch();
							// Integer percentage from the book's enum value. For example, book 10
							// of 40 gives 25.
							var progress = (int)book * 100 / Constants.NumBooks;
							updateProgress?.Invoke(progress, newTranslationEntity.Name);
						}
					}
					else
					{
						foreach (var bookData in data.Elements(div))
						{
							MiroviaRepository.AppSystemRepo.BeginBatch();
							var osisBookId = bookData.Attribute(osisIdAttribute).Value;
							var book = Constants.OsisBooks[osisBookId];
							MiroviaRepository.AppSystemRepo.AddBook(newTranslationEntity, book, bookNames[book]);
							foreach (var chapterData in bookData.Elements(chapter))
							{
								// lastVerse restarts at each chapter, because verse numbers
								// restart there.
								var lastVerse = 0;
								foreach (var verseData in chapterData.Elements(verse))
								{
									var v = int.Parse(verseData.Attribute(osisIdAttribute).Value.Split('.')[2]);
									if (v <= 0)
									{
										continue;
									}

									// Existing verse IDs are reused by stepping over the gap since
									// the previous verse. For verses 1, 2 and 4, verseId grows by
									// 1, 1, then 2, so an absent verse still consumes its ID and
									// later texts stay aligned.
									verseId += v - lastVerse;
									lastVerse = v;
									MiroviaRepository.AppSystemRepo.AddText(newTranslationEntity, verseId, verseData.Value);
								}
							}

							MiroviaRepository.AppSystemRepo.CommitBatch();
							var progress = (int)book * 100 / Constants.NumBooks;
							updateProgress?.Invoke(progress, newTranslationEntity.Name);
						}
					}

					// A total that differs from the expected verse count counts as invalid data,
					// and the catch undoes the import.
					if (verseId != Constants.NumVerses)
					{
						throw new InvalidOperationException($"Final verse ID was {verseId}");
					}
				}
				catch (Exception ex)
				{
					// Any open batch is closed first. Errors from removing the partial translation
					// are swallowed, so the reported error wraps the original cause.
					MiroviaRepository.AppSystemRepo.EndBatch();

					if (newTranslationEntity != null)
					{
						try
						{
							MiroviaRepository.AppSystemRepo.RemoveTranslation(newTranslationEntity);
						}
						catch
						{
						}
					}

					throw new ArgumentException($"Invalid OSIS data at URL {osisUrl}", ex);
				}
			}
		}

		public void RemoveTranslation(TranslationEntity translationEntity)
		{
			MiroviaRepository.AppSystemRepo.RemoveTranslation(translationEntity);
			// Deleting the selected translation also clears the selection.
			if (SelectedTranslation.Equals(translationEntity))
			{
				SelectedTranslation = null;
			}
		}

		public void UseRecentPick()
		{
			if (!IsNavigating)
			{
				// This acts on the shared instance and does nothing during navigation.
				AppManager.SelectedPassages = null;
			}
		}

		public bool CanNavPrev()
		{
			// Without a pick there is nowhere to go. A partial chapter can always expand to its
			// whole chapter; otherwise the previous chapter id must exist.
			var passage = SelectedPassages.FirstOrDefault();
			return passage != null && (passage.IsPartialChapter || MiroviaRepository.AppSystemRepo.GetChapter(passage.Begin.Chapter.Id - 1) != null);
		}

		public void NavPrev()
		{
			if (CanNavPrev())
			{
				// Navigation is switched on before the selection is read, so the user's pick is
				// saved and only the private copy is replaced. A partial chapter first widens to
				// the entire chapter where it begins; otherwise the step moves one chapter back.
				IsNavigating = true;

				var passage = SelectedPassages.First();
				SelectedPassages = new List<Passage>
				{
					passage.IsPartialChapter
						? passage.GetBeginEntireChapter()
						: passage.GetPrevChapter(),
				};
			}
		}

		public bool CanNavNext()
		{
			// Without a pick there is nowhere to go. A partial chapter can always expand to its
			// whole chapter; otherwise the next chapter id must exist.
			var passage = SelectedPassages.LastOrDefault();
			return passage != null && (passage.IsPartialChapter || MiroviaRepository.AppSystemRepo.GetChapter(passage.End.Chapter.Id + 1) != null);
		}

		public void NavNext()
		{
			if (CanNavNext())
			{
				// Mirrors NavPrev, but works from the last passage and the chapter where it ends.
				IsNavigating = true;

				var passage = SelectedPassages.Last();
				SelectedPassages = new List<Passage>
				{
					passage.IsPartialChapter
						? passage.GetEndEntireChapter()
						: passage.GetNextChapter(),
				};
			}
		}

		public void ClearIsNavigating()
		{
			IsNavigating = false;
		}

		public List<Tuple<Reference, string, string>> SearchAndGetSearchResults(Action<int> updateProgress, CancellationToken token)
		{
			// -1 is reported before any result count is known.
			updateProgress.Invoke(-1);

			QueryParser queryParser = null;
			if (!string.IsNullOrEmpty(SearchQuery))
			{
				using var lexer = new TextQueryLexer(SearchQuery, SearchAdvanced);
				queryParser = new QueryParser(lexer);
			}

			token.ThrowIfCancellationRequested();
			var texts = MiroviaRepository.AppSystemRepo.GetTexts(SelectedTranslation, SearchRange.Begin.Verse, SearchRange.End.Verse,
				queryParser?.Parse());
			// A null result yields an empty list rather than an error.
			var count = texts?.Count ?? 0;
			var foundVerses = new List<Tuple<Reference, string, string>>(count);
			if (texts != null)
			{
				var translation = SelectedTranslation;
				for (var i = 0; i < count; i++)
				{
					token.ThrowIfCancellationRequested();
					// For example, with 200 results, i = 50 reports 25. The final call at the end
					// reports 100.
					updateProgress.Invoke(100 * i / count);
					var reference = new Reference(texts[i].Verse);
					// Each tuple holds the reference, its label formatted for the selected
					// translation, and the verse text in that translation.
					foundVerses.Add(new Tuple<Reference, string, string>(reference, reference.ToString(translation, false), reference.GetText(translation)));
				}
			}

			updateProgress.Invoke(100);

			return foundVerses;
		}
	}
}
