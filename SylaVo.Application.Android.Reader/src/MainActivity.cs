/*
 * The reader's main screen. On first creation it pairs each Book value with its localized name and
 * initializes the shared ReaderManager, then binds its buttons to handlers wrapped by
 * OnErrorShowingEvent. Chapter navigation and each resume go through UpdateUiAfterAsync, which
 * runs the manager action and LoadPassageTexts on a background task. That task shares
 * isLoadingPassages and loadingProgress with UpdateUi, which posts every control change to the UI
 * thread. Cancellation is coordinated through the manager's PassageCts field, which later
 * navigations replace and OnStop clears.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using static SylaVo.BusinessLogic.Constants;
using SylaVo.BusinessLogic.Reader;

namespace SylaVo.Application.Android.Reader
{
	/// <summary>
	/// MainLauncher makes this the activity the launcher icon opens.
	/// </summary>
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
		/// <summary>
		/// Written from the background task and read inside UpdateUi's UI-thread callback; while
		/// true, UpdateUi shows the progress bar instead of the passage text.
		/// </summary>
		private bool isLoadingPassages;
		/// <summary>
		/// Holds the latest value reported by LoadPassageTexts, handed unchanged to the progress
		/// bar.
		/// </summary>
		private int loadingProgress;

		/// <summary>
		/// The manager is built only while AppManager is null, so a later creation of this activity
		/// reuses the existing manager and does not rebuild the book map.
		/// </summary>
		protected override void OnErrorShowingCreate(Bundle savedInstanceState)
		{
			try
			{
				if (ReaderManager.AppManager == null)
				{
					// Each of the 66 Book values is paired with its localized resource string, from
					// genesis_name for Genesis to revelation_name for Revelation.
					Dictionary<Book, string> books = new()
					{
						{ Book.GENESIS, this.GetString(Resource.String.genesis_name) },
						{ Book.EXODUS, this.GetString(Resource.String.exodus_name) },
						{ Book.LEVITICUS, this.GetString(Resource.String.leviticus_name) },
						{ Book.NUMBERS, this.GetString(Resource.String.numbers_name) },
						{ Book.DEUTERONOMY, this.GetString(Resource.String.deuteronomy_name) },
						{ Book.JOSHUA, this.GetString(Resource.String.joshua_name) },
						{ Book.JUDGES, this.GetString(Resource.String.judges_name) },
						{ Book.RUTH, this.GetString(Resource.String.ruth_name) },
						{ Book.I_SAMUEL, this.GetString(Resource.String.i_samuel_name) },
						{ Book.II_SAMUEL, this.GetString(Resource.String.ii_samuel_name) },
						{ Book.I_KINGS, this.GetString(Resource.String.i_kings_name) },
						{ Book.II_KINGS, this.GetString(Resource.String.ii_kings_name) },
						{ Book.I_CHRONICLES, this.GetString(Resource.String.i_chronicles_name) },
						{ Book.II_CHRONICLES, this.GetString(Resource.String.ii_chronicles_name) },
						{ Book.EZRA, this.GetString(Resource.String.ezra_name) },
						{ Book.NEHEMIAH, this.GetString(Resource.String.nehemiah_name) },
						{ Book.ESTHER, this.GetString(Resource.String.esther_name) },
						{ Book.JOB, this.GetString(Resource.String.job_name) },
						{ Book.PSALMS, this.GetString(Resource.String.psalms_name) },
						{ Book.PROVERBS, this.GetString(Resource.String.proverbs_name) },
						{ Book.ECCLESIASTES, this.GetString(Resource.String.ecclesiastes_name) },
						{ Book.SONG_OF_SOLOMON, this.GetString(Resource.String.song_of_solomon_name) },
						{ Book.ISAIAH, this.GetString(Resource.String.isaiah_name) },
						{ Book.JEREMIAH, this.GetString(Resource.String.jeremiah_name) },
						{ Book.LAMENTATIONS, this.GetString(Resource.String.lamentations_name) },
						{ Book.EZEKIEL, this.GetString(Resource.String.ezekiel_name) },
						{ Book.DANIEL, this.GetString(Resource.String.daniel_name) },
						{ Book.HOSEA, this.GetString(Resource.String.hosea_name) },
						{ Book.JOEL, this.GetString(Resource.String.joel_name) },
						{ Book.AMOS, this.GetString(Resource.String.amos_name) },
						{ Book.OBADIAH, this.GetString(Resource.String.obadiah_name) },
						{ Book.JONAH, this.GetString(Resource.String.jonah_name) },
						{ Book.MICAH, this.GetString(Resource.String.micah_name) },
						{ Book.NAHUM, this.GetString(Resource.String.nahum_name) },
						{ Book.HABAKKUK, this.GetString(Resource.String.habakkuk_name) },
						{ Book.ZEPHANIAH, this.GetString(Resource.String.zephaniah_name) },
						{ Book.HAGGAI, this.GetString(Resource.String.haggai_name) },
						{ Book.ZECHARIAH, this.GetString(Resource.String.zechariah_name) },
						{ Book.MALACHI, this.GetString(Resource.String.malachi_name) },
						{ Book.MATTHEW, this.GetString(Resource.String.matthew_name) },
						{ Book.MARK, this.GetString(Resource.String.mark_name) },
						{ Book.LUKE, this.GetString(Resource.String.luke_name) },
						{ Book.JOHN, this.GetString(Resource.String.john_name) },
						{ Book.ACTS, this.GetString(Resource.String.acts_name) },
						{ Book.ROMANS, this.GetString(Resource.String.romans_name) },
						{ Book.I_CORINTHIANS, this.GetString(Resource.String.i_corinthians_name) },
						{ Book.II_CORINTHIANS, this.GetString(Resource.String.ii_corinthians_name) },
						{ Book.GALATIANS, this.GetString(Resource.String.galatians_name) },
						{ Book.EPHESIANS, this.GetString(Resource.String.ephesians_name) },
						{ Book.PHILIPPIANS, this.GetString(Resource.String.philippians_name) },
						{ Book.COLOSSIANS, this.GetString(Resource.String.colossians_name) },
						{ Book.I_THESSALONIANS, this.GetString(Resource.String.i_thessalonians_name) },
						{ Book.II_THESSALONIANS, this.GetString(Resource.String.ii_thessalonians_name) },
						{ Book.I_TIMOTHY, this.GetString(Resource.String.i_timothy_name) },
						{ Book.II_TIMOTHY, this.GetString(Resource.String.ii_timothy_name) },
						{ Book.TITUS, this.GetString(Resource.String.titus_name) },
						{ Book.PHILEMON, this.GetString(Resource.String.philemon_name) },
						{ Book.HEBREWS, this.GetString(Resource.String.hebrews_name) },
						{ Book.JAMES, this.GetString(Resource.String.james_name) },
						{ Book.I_PETER, this.GetString(Resource.String.i_peter_name) },
						{ Book.II_PETER, this.GetString(Resource.String.ii_peter_name) },
						{ Book.I_JOHN, this.GetString(Resource.String.i_john_name) },
						{ Book.II_JOHN, this.GetString(Resource.String.ii_john_name) },
						{ Book.III_JOHN, this.GetString(Resource.String.iii_john_name) },
						{ Book.JUDE, this.GetString(Resource.String.jude_name) },
						{ Book.REVELATION, this.GetString(Resource.String.revelation_name) }
					};

					Initialize(this);
					ReaderManager.Initialize(PackageName, books);
					// The first start registers the app record, so other apps can find the Reader.
					_ = ReaderManager.AppManager.RunningApp;
				}
			}
			catch (Exception ex)
			{
				// The catch does not return, so the layout and controls below are still set up
				// after an initialization error is shown.
				ShowError(ex, true);
			}

			// INITIALIZE
			SetContentView(Resource.Layout.Main);

			// OBTAIN CONTROLS
			btnSelectPassage = FindViewById<Button>(Resource.Id.btnSelectPassage);
			// Every click handler is subscribed through OnErrorShowingEvent rather than directly.
			btnSelectPassage.Click += OnErrorShowingEvent(BtnSelectPassage_Click);

			btnLaunchApp = FindViewById<ImageButton>(Resource.Id.btnLaunchApp);
			btnLaunchApp.Click += OnErrorShowingEvent(BtnLaunchApp_Click);

			prgPassageLoading = FindViewById<ProgressBar>(Resource.Id.prgPassageLoading);
			lblPassageText = FindViewById<TextView>(Resource.Id.lblPassageText);

			btnPrevChapter = FindViewById<Button>(Resource.Id.btnPrevChapter);
			btnPrevChapter.Click += OnErrorShowingEvent(BtnPrevChapter_Click);

			btnSearch = FindViewById<ImageButton>(Resource.Id.btnSearch);
			btnSearch.Click += OnErrorShowingEvent(BtnSearch_Click);

			btnNextChapter = FindViewById<Button>(Resource.Id.btnNextChapter);
			btnNextChapter.Click += OnErrorShowingEvent(BtnNextChapter_Click);

			// Start in the not-loading state, since UpdateUi reads both fields before any load has
			// begun.
			isLoadingPassages = false;
			loadingProgress = 0;
		}

		/// <summary>
		/// Each resume, including a return from the select or search screen, runs UseRecentPick
		/// through the same background path as navigation, so passage text is reloaded afterwards.
		/// If initialization failed and AppManager is null, UpdateUiAfterAsync does nothing.
		/// </summary>
		protected override void OnErrorShowingResume()
		{
			UpdateUiAfterAsync(() => ReaderManager.AppManager.UseRecentPick());
		}

		protected override void OnStop()
		{
			// The null check covers a create whose manager initialization failed.
			if (ReaderManager.AppManager != null)
				ReaderManager.AppManager.PassageCts = null;
			base.OnStop();
		}

		private void BtnSelectPassage_Click(object sender, EventArgs e)
		{
			// The navigating state is cleared before the selection screen opens.
			ReaderManager.AppManager.ClearIsNavigating();
			StartActivity(typeof(SelectPassageActivity));
		}

		/// <summary>
		/// A new menu is built on every click, so it reflects GetApps at that moment.
		/// </summary>
		private void BtnLaunchApp_Click(object sender, EventArgs e)
		{
			// Create the popup menu
			PopupMenu appMenu = new PopupMenu(this, btnLaunchApp);

			// Add the sub-menu
			foreach (var app in ReaderManager.AppManager.GetApps())
			{
				var lbl = app.Name;
				// Every app except the one whose name equals this app's AppName is listed; the
				// item title is the app name, which AppMenu_MenuItemClick reads back.
				if (lbl != ReaderManager.AppManager.AppName)
				{
					// Menu.Add takes a Java character sequence, so the name is wrapped as a Java
					// string.
					appMenu.Menu.Add(new Java.Lang.String(lbl));
				}
			}

			// Set up the event handler
			appMenu.MenuItemClick += OnErrorShowingEvent<PopupMenu.MenuItemClickEventArgs>(AppMenu_MenuItemClick);

			// Show the popup menu
			appMenu.Show();
		}

		/// <summary>
		/// UpdateUi disables this button when CanNavPrev is false; the navigation runs off the UI
		/// thread and is followed by a reload of the passage text.
		/// </summary>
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

		/// <summary>
		/// Mirrors the previous-chapter handler, with CanNavNext gating the button.
		/// </summary>
		private void BtnNextChapter_Click(object sender, EventArgs e)
		{
			UpdateUiAfterAsync(() =>
			{
				ReaderManager.AppManager.NavNext();
			});
		}

		private void AppMenu_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
		{
			// The clicked item's title is the app name added in BtnLaunchApp_Click and picks which
			// app LaunchOtherApp starts.
			LaunchOtherApp(e.Item.TitleFormatted.ToString(), ReaderManager.AppManager);
		}

		/// <summary>
		/// Being async void, it cannot be awaited; every exception from the work is caught inside
		/// the task so none escapes to the caller.
		/// </summary>
		private async void UpdateUiAfterAsync(Action action)
		{
			if (ReaderManager.AppManager != null)
			{
				// A fresh source replaces the one from any earlier navigation, and its token is
				// captured locally. OnStop, or a later call here, may swap or null the shared
				// field while this work is still running, or before it starts: the token is
				// checked inside the work, so a cancelled load ends quietly either way.
				ReaderManager.AppManager.PassageCts = new CancellationTokenSource();
				CancellationToken token = ReaderManager.AppManager.PassageCts.Token;

				await Task.Run(() =>
				{
					try
					{
						// The manager action itself runs on the background thread, before the
						// loading flag is set.
						action();

						// Setting the flag before refreshing makes UpdateUi clear the text and
						// show the progress bar.
						isLoadingPassages = true;
						UpdateUi();

						// A cancellation that arrived during the action stops here, before any
						// loading starts.
						token.ThrowIfCancellationRequested();
						// Each progress report stores the value and posts its own UI refresh.
						ReaderManager.AppManager.LoadPassageTexts((progress) =>
						{
							loadingProgress = progress;
							UpdateUi();
						}, token);

						// With the flag cleared, the final refresh shows PassageTexts and hides
						// the progress bar.
						isLoadingPassages = false;
						UpdateUi();
					}
					catch (OperationCanceledException) { /* do nothing */ }
					catch (Exception ex)
					{
						// Error handling moves to the UI thread: the shared source is dropped, the
						// controls are refreshed with any failure there ignored so the error is
						// still shown, and then the error appears.
						RunOnUiThread(() =>
						{
							ReaderManager.AppManager.PassageCts = null;
							try { UpdateUi(); } catch { }
							ShowError(ex, false);
						});
					}
				}).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Safe to call from any thread because all work is posted to the UI thread; the fields are
		/// read when the posted callback runs, not when UpdateUi is called.
		/// </summary>
		private void UpdateUi()
		{
			RunOnUiThread(() =>
			{
				try
				{
					// Button text, passage text and progress change only once a translation is
					// selected; the enabled states below are set either way.
					if (ReaderManager.AppManager.SelectedTranslation != null)
					{
						btnSelectPassage.Text = ReaderManager.AppManager.Passages;

						if (isLoadingPassages)
						{
							lblPassageText.Text = string.Empty;

							prgPassageLoading.Visibility = global::Android.Views.ViewStates.Visible;
							prgPassageLoading.SetProgress(loadingProgress, true);
						}
						else
						{
							lblPassageText.Text = ReaderManager.AppManager.PassageTexts;
							prgPassageLoading.Visibility = global::Android.Views.ViewStates.Invisible;
						}
					}

					// A null SelectedPassages counts as zero, so launching another app stays
					// disabled until at least one passage is selected.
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
