using Android.App;
using Android.OS;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SylaVo.BusinessLogic.Constants;
using SylaVo.BusinessLogic.Reader;

namespace SylaVo.Application.Android.Reader
{
	[Activity(Label = "Reader", MainLauncher = true, Icon = "@drawable/icon")]
	public class MainActivity : MiroviaAppActivity
	{
		private Button btnSelectPassage;
		private ImageButton btnLaunchApp;
		private ProgressBar prgPassageLoading;
		private TextView lblPassageText;
		private Button btnPrevChapter;
		private ImageButton btnSearch;
		private Button btnNextChapter;
		private bool isLoadingPassages;
		private int loadingProgress;

		protected override void OnErrorShowingCreate(Bundle savedInstanceState)
		{
			try
			{
				// Book names are registered only once per process. A recreated activity finds
				// AppManager already set and skips this block.
				if (ReaderManager.AppManager == null)
				{
					// Each of the 66 Book values is paired with its localized resource string. The
					// order follows the BookNName numbering, from Book1Name for Genesis to
					// Book66Name for Revelation.
					Dictionary<Book, string> books = new()
					{
						{ Book.Genesis, this.GetString(Resource.String.Book1Name) },
						{ Book.Exodus, this.GetString(Resource.String.Book2Name) },
						{ Book.Leviticus, this.GetString(Resource.String.Book3Name) },
						{ Book.Numbers, this.GetString(Resource.String.Book4Name) },
						{ Book.Deuteronomy, this.GetString(Resource.String.Book5Name) },
						{ Book.Joshua, this.GetString(Resource.String.Book6Name) },
						{ Book.Judges, this.GetString(Resource.String.Book7Name) },
						{ Book.Ruth, this.GetString(Resource.String.Book8Name) },
						{ Book.First_Samuel, this.GetString(Resource.String.Book9Name) },
						{ Book.Second_Samuel, this.GetString(Resource.String.Book10Name) },
						{ Book.First_Kings, this.GetString(Resource.String.Book11Name) },
						{ Book.Second_Kings, this.GetString(Resource.String.Book12Name) },
						{ Book.First_Chronicles, this.GetString(Resource.String.Book13Name) },
						{ Book.Second_Chronicles, this.GetString(Resource.String.Book14Name) },
						{ Book.Ezra, this.GetString(Resource.String.Book15Name) },
						{ Book.Nehemiah, this.GetString(Resource.String.Book16Name) },
						{ Book.Esther, this.GetString(Resource.String.Book17Name) },
						{ Book.Job, this.GetString(Resource.String.Book18Name) },
						{ Book.Psalms, this.GetString(Resource.String.Book19Name) },
						{ Book.Proverbs, this.GetString(Resource.String.Book20Name) },
						{ Book.Ecclesiastes, this.GetString(Resource.String.Book21Name) },
						{ Book.Song_of_Solomon, this.GetString(Resource.String.Book22Name) },
						{ Book.Isaiah, this.GetString(Resource.String.Book23Name) },
						{ Book.Jeremiah, this.GetString(Resource.String.Book24Name) },
						{ Book.Lamentations, this.GetString(Resource.String.Book25Name) },
						{ Book.Ezekiel, this.GetString(Resource.String.Book26Name) },
						{ Book.Daniel, this.GetString(Resource.String.Book27Name) },
						{ Book.Hosea, this.GetString(Resource.String.Book28Name) },
						{ Book.Joel, this.GetString(Resource.String.Book29Name) },
						{ Book.Amos, this.GetString(Resource.String.Book30Name) },
						{ Book.Obadiah, this.GetString(Resource.String.Book31Name) },
						{ Book.Jonah, this.GetString(Resource.String.Book32Name) },
						{ Book.Micah, this.GetString(Resource.String.Book33Name) },
						{ Book.Nahum, this.GetString(Resource.String.Book34Name) },
						{ Book.Habakkuk, this.GetString(Resource.String.Book35Name) },
						{ Book.Zephaniah, this.GetString(Resource.String.Book36Name) },
						{ Book.Haggai, this.GetString(Resource.String.Book37Name) },
						{ Book.Zechariah, this.GetString(Resource.String.Book38Name) },
						{ Book.Malachi, this.GetString(Resource.String.Book39Name) },
						{ Book.Matthew, this.GetString(Resource.String.Book40Name) },
						{ Book.Mark, this.GetString(Resource.String.Book41Name) },
						{ Book.Luke, this.GetString(Resource.String.Book42Name) },
						{ Book.John, this.GetString(Resource.String.Book43Name) },
						{ Book.Acts, this.GetString(Resource.String.Book44Name) },
						{ Book.Romans, this.GetString(Resource.String.Book45Name) },
						{ Book._1_Corinthians, this.GetString(Resource.String.Book46Name) },
						{ Book._2_Corinthians, this.GetString(Resource.String.Book47Name) },
						{ Book.Galatians, this.GetString(Resource.String.Book48Name) },
						{ Book.Ephesians, this.GetString(Resource.String.Book49Name) },
						{ Book.Philippians, this.GetString(Resource.String.Book50Name) },
						{ Book.Colossians, this.GetString(Resource.String.Book51Name) },
						{ Book._1_Thessalonians, this.GetString(Resource.String.Book52Name) },
						{ Book._2_Thessalonians, this.GetString(Resource.String.Book53Name) },
						{ Book._1_Timothy, this.GetString(Resource.String.Book54Name) },
						{ Book._2_Timothy, this.GetString(Resource.String.Book55Name) },
						{ Book.Titus, this.GetString(Resource.String.Book56Name) },
						{ Book.Philemon, this.GetString(Resource.String.Book57Name) },
						{ Book.Hebrews, this.GetString(Resource.String.Book58Name) },
						{ Book.James, this.GetString(Resource.String.Book59Name) },
						{ Book._1_Peter, this.GetString(Resource.String.Book60Name) },
						{ Book._2_Peter, this.GetString(Resource.String.Book61Name) },
						{ Book._1_John, this.GetString(Resource.String.Book62Name) },
						{ Book._2_John, this.GetString(Resource.String.Book63Name) },
						{ Book._3_John, this.GetString(Resource.String.Book64Name) },
						{ Book.Jude, this.GetString(Resource.String.Book65Name) },
						{ Book.Revelation, this.GetString(Resource.String.Book66Name) }
					};

					// The base initialization runs before ReaderManager.Initialize, which must
					// come last, so AppManager becomes non-null only after both calls succeed.
					Initialize(this);
					ReaderManager.Initialize(PackageName, books);
				}
			}
			catch (Exception ex)
			{
				// A startup failure is shown but not rethrown, so the layout below still loads.
				ShowError(ex, true);
			}

			// INITIALIZE
			SetContentView(Resource.Layout.Main);

			// OBTAIN CONTROLS
			btnSelectPassage = FindViewById<Button>(Resource.Id.btnSelectPassage);
			btnSelectPassage.Click += OnErrorShowingEvent<EventArgs>(BtnSelectPassage_Click);

			btnLaunchApp = FindViewById<ImageButton>(Resource.Id.btnLaunchApp);
			btnLaunchApp.Click += OnErrorShowingEvent<EventArgs>(BtnLaunchApp_Click);

			prgPassageLoading = FindViewById<ProgressBar>(Resource.Id.prgPassageLoading);
			lblPassageText = FindViewById<TextView>(Resource.Id.lblPassageText);

			btnPrevChapter = FindViewById<Button>(Resource.Id.btnPrevChapter);
			btnPrevChapter.Click += OnErrorShowingEvent<EventArgs>(BtnPrevChapter_Click);

			btnSearch = FindViewById<ImageButton>(Resource.Id.btnSearch);
			btnSearch.Click += OnErrorShowingEvent<EventArgs>(BtnSearch_Click);

			btnNextChapter = FindViewById<Button>(Resource.Id.btnNextChapter);
			btnNextChapter.Click += OnErrorShowingEvent<EventArgs>(BtnNextChapter_Click);

			isLoadingPassages = false;
			loadingProgress = 0;
		}

		protected override void OnErrorShowingResume()
		{
			// Every resume reapplies the most recent pick and reloads its text. This also covers
			// returning from the passage selection or search screens.
			UpdateUiAfterAsync(() => ReaderManager.AppManager.UseRecentPick());
		}

		protected override void OnStop()
		{
			// Nulling the source on stop leaves a background load holding only its local token.
			// AppManager can still be null if startup initialization failed.
			if (ReaderManager.AppManager != null)
				ReaderManager.AppManager.PassageCts = null;
			base.OnStop();
		}

		private void BtnSelectPassage_Click(object sender, EventArgs e)
		{
			ReaderManager.AppManager.ClearIsNavigating();
			StartActivity(typeof(SelectPassageActivity));
		}

		private void BtnLaunchApp_Click(object sender, EventArgs e)
		{
			// Create the popup menu
			PopupMenu appMenu = new PopupMenu(this, btnLaunchApp);

			// Add the sub-menu
			foreach (var app in ReaderManager.AppManager.GetApps())
			{
				var lbl = app.Name;
				// The running app is left out of the menu, so only sibling apps are offered.
				if (lbl != ReaderManager.AppManager.AppName)
				{
					appMenu.Menu.Add(new Java.Lang.String(lbl));
				}
			}

			// Set up the event handler
			appMenu.MenuItemClick += OnErrorShowingEvent<PopupMenu.MenuItemClickEventArgs>(AppMenu_MenuItemClick);

			// Show the popup menu
			appMenu.Show();
		}

		private void BtnPrevChapter_Click(object sender, EventArgs e)
		{
			UpdateUiAfterAsync(() =>
			{
				ReaderManager.AppManager.NavPrev();
			});
		}

		private void BtnSearch_Click(object sender, EventArgs e)
		{
			StartActivity(typeof(SearchActivity));
		}

		private void BtnNextChapter_Click(object sender, EventArgs e)
		{
			UpdateUiAfterAsync(() =>
			{
				ReaderManager.AppManager.NavNext();
			});
		}

		private void AppMenu_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
		{
			// The menu item title is the app name added above, and it is used as the key to launch
			// that app.
			LaunchOtherApp(e.Item.TitleFormatted.ToString(), ReaderManager.AppManager);
		}

		private async void UpdateUiAfterAsync(Action action)
		{
			// When initialization failed, AppManager is null and no work is started.
			if (ReaderManager.AppManager != null)
			{
				// A fresh source replaces the one from any earlier navigation, and its token is
				// captured locally. OnStop, or a later call here, may swap or null the shared
				// field while this work is still running.
				ReaderManager.AppManager.PassageCts = new CancellationTokenSource();
				CancellationToken token = ReaderManager.AppManager.PassageCts.Token;

				await Task.Run(() =>
				{
					try
					{
						action();

						var passTxts = ReaderManager.AppManager.Passages;
						// The flag is set only after action() has changed the selection, so the
						// loading bar shows the new passage title rather than the old one.
						isLoadingPassages = true;
						UpdateUi();

						// Cancellation is checked once before the long text load, so a stale
						// navigation stops before loading. The token is also passed into
						// LoadPassageTexts, whose OperationCanceledException is caught below and
						// dropped without showing an error.
						token.ThrowIfCancellationRequested();
						ReaderManager.AppManager.LoadPassageTexts((progress) =>
						{
							// This callback runs on the worker thread. The value is stored in a
							// field that UpdateUi reads later on the UI thread.
							loadingProgress = progress;
							UpdateUi();
						}, token);

						isLoadingPassages = false;
						UpdateUi();
					}
					catch (OperationCanceledException) { /* do nothing */ }
					catch (Exception ex)
					{
						// Errors are reported on the UI thread because ShowError and the views
						// must not be touched from the Task.Run thread. UpdateUi is wrapped so a
						// second failure there does not hide the original error.
						RunOnUiThread(() =>
						{
							// The source is dropped so a failed load leaves no token for later
							// work to observe.
							ReaderManager.AppManager.PassageCts = null;
							try { UpdateUi(); } catch { }
							ShowError(ex, false);
						});
					}
				}, token).ConfigureAwait(false);
			}
		}

		private void UpdateUi()
		{
			// UpdateUi may be called from worker threads, so all view access is posted to the UI
			// thread.
			RunOnUiThread(() =>
			{
				try
				{
					// Passage fields are left unchanged until a translation has been selected. The
					// button states below are refreshed either way.
					if (ReaderManager.AppManager.SelectedTranslation != null)
					{
						btnSelectPassage.Text = ReaderManager.AppManager.Passages;

						if (isLoadingPassages)
						{
							lblPassageText.Text = string.Empty;

							prgPassageLoading.Visibility = global::Android.Views.ViewStates.Visible;
							// Progress is applied as given, so its range must match the
							// ProgressBar maximum.
							prgPassageLoading.SetProgress(loadingProgress, true);
						}
						else
						{
							lblPassageText.Text = ReaderManager.AppManager.PassageTexts;
							prgPassageLoading.Visibility = global::Android.Views.ViewStates.Invisible;
						}
					}

					// A null passage list counts as empty, which disables the button.
					btnLaunchApp.Enabled = (ReaderManager.AppManager.SelectedPassages?.Count ?? 0) > 0;
					btnPrevChapter.Enabled = ReaderManager.AppManager.CanNavPrev();
					btnNextChapter.Enabled = ReaderManager.AppManager.CanNavNext();
				}
				catch (Exception e)
				{
					ShowError(e, false);
				}
			});
		}
	}
}
