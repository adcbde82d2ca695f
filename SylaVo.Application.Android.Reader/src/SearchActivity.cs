using Android.App;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Util;
using System.Collections.Generic;
using Android.OS;
using System.Linq;
using SylaVo.BusinessLogic.Reader;
using SylaVo.BusinessLogic.BusinessObjects;
using System.Threading;
using System.Threading.Tasks;
using System;
using SylaVo.DataAccess.Models.Entities;

namespace SylaVo.Application.Android.Reader
{
    /// <summary>
    /// The activity that handles searching of the text and allows the user to jump to a given
    /// search result.
    /// </summary>
    [Activity(Label = "SearchActivity")]
    public class SearchActivity : MiroviaAppActivity, AbsListView.IMultiChoiceModeListener, global::Android.Views.ActionMode.ICallback, TextView.IOnEditorActionListener
    {
        /// <summary>
        /// The search range passage control.
        /// </summary>
        private PassageFragment psgSearchRange;

        /// <summary>
        /// The search query.
        /// </summary>
        private EditText txtSearchQuery;

        /// <summary>
        /// The submit query button.
        /// </summary>
        private ImageButton btnSubmitQuery;

        /// <summary>
        /// The search mode.
        /// </summary>
        private CheckBox chkSearchMode;

        /// <summary>
        /// The search progress bar.
        /// </summary>
        private ProgressBar prgSearchResults;

        /// <summary>
        /// The search results list.
        /// </summary>
        private global::Android.Support.V7.Widget.ListViewCompat lstSearchResults;

        /// <summary>
        /// The search results.
        /// </summary>
        private List<Tuple<Reference, string, string>> searchResults;

        /// <summary>
        /// The <see cref="lstSearchResults"/>' s adapter.
        /// </summary>
        private ReferenceCollectionAdapter lstSearchResultsAdapter;

        /// <summary>
        /// Called when {item} has been checked or unchecked at {position} in the
        /// adapter data set.
        /// </summary>
        /// <param name="mode">The <see cref="global::Android.Views.ActionMode"/> providing the contextual action bar.</param>
        /// <param name="position">The adapter position of the changed item.</param>
        /// <param name="id">The ID of the item changed.</param>
        /// <param name="checked">True if the item is currently checked, false if it is not.</param>
        public void OnItemCheckedStateChanged(global::Android.Views.ActionMode mode, int position, long id, bool @checked)
        {
            // The title counts every checked row, not just the one that changed, so Select all and
            // single toggles both show the true total.
            mode.Title = $"{lstSearchResults.CheckedItemCount} {GetString(Resource.String.SearchResultSelectedSingular)}";
        }

        /// <summary>
        /// Called when an action item is clicked.
        /// </summary>
        /// <param name="mode">The <see cref="global::Android.Views.ActionMode"/> providing the contextual action bar.</param>
        /// <param name="item">The <see cref="IMenuItem"/> that was clicked.</param>
        /// <returns>True if this callback handled the event; false if the standard
        /// MenuItem invocation should continue.</returns>
        public bool OnActionItemClicked(global::Android.Views.ActionMode mode, IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Returns false after checking every row, so the action mode stays open and the
                // user can still choose Select.
                case Resource.Id.contextSelectAll:
                    // Select all search results
                    for (int n = 0; n < lstSearchResultsAdapter.Count; n++)
                    {
                        lstSearchResults.SetItemChecked(n, true);
                    }

                    // SetItemChecked raises OnItemCheckedStateChanged for each row, which keeps
                    // the title count up to date.
                    return false;
                case Resource.Id.contextSelect:
                    // Finish the activity with selected passages
                    SparseBooleanArray arrSelectedItems = lstSearchResults.CheckedItemPositions;
                    var selectedRefs = new List<Reference>();
                    for (int n = 0; n < arrSelectedItems.Size(); n++)
                    {
                        if (arrSelectedItems.ValueAt(n))
                        {
                            int key = arrSelectedItems.KeyAt(n);
                            selectedRefs.Add(lstSearchResultsAdapter[key].Item1);
                        }
                    }

                    // Each hit becomes a one-reference passage, beginning and ending at the same
                    // reference, so three checked hits give three passages.
                    ReaderManager.AppManager.SelectedPassages = selectedRefs.Select(r => new Passage(r, r)).ToList();

                    Finish();

                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Called when the action mode is first created. Inflates the contextual menu.
        /// </summary>
        /// <param name="mode">The <see cref="global::Android.Views.ActionMode"/> being created.</param>
        /// <param name="menu">The menu used to populate action buttons.</param>
        /// <returns>True, so that the action mode is created.</returns>
        public bool OnCreateActionMode(global::Android.Views.ActionMode mode, IMenu menu)
        {
            MenuInflater inflater = mode.MenuInflater;
            inflater.Inflate(Resource.Menu.ContextMenuSearch, menu);
            return true;
        }

        /// <summary>
        /// Called when the action mode is about to be exited and destroyed.
        /// </summary>
        /// <param name="mode">The <see cref="global::Android.Views.ActionMode"/> being destroyed.</param>
        public void OnDestroyActionMode(global::Android.Views.ActionMode mode)
        {
        }

        /// <summary>
        /// Called to refresh the action mode's menu.
        /// </summary>
        /// <param name="mode">The <see cref="global::Android.Views.ActionMode"/> being prepared.</param>
        /// <param name="menu">The menu used to populate action buttons.</param>
        /// <returns>False, as nothing is updated.</returns>
        public bool OnPrepareActionMode(global::Android.Views.ActionMode mode, IMenu menu)
        {
            // Returning false tells the framework the menu was not changed, so it is not redrawn.
            return false;
        }

        /// <summary>
        /// Called when an editor action is performed on the search query. Starts the search
        /// when the search action is used.
        /// </summary>
        /// <param name="v">The view that was clicked.</param>
        /// <param name="actionId">The action identifier.</param>
        /// <param name="e">The key event, if any.</param>
        /// <returns>True if the action was consumed.</returns>
        public bool OnEditorAction(TextView v, [global::Android.Runtime.GeneratedEnum] ImeAction actionId, KeyEvent e)
        {
            bool handled = false;
            // Other editor actions, such as Done or Go, are left unhandled so the default
            // behaviour still runs.
            if (actionId == ImeAction.Search)
            {
                Search();
                handled = true;
            }

            return handled;
        }

        /// <summary>
        /// The activity is initialising. Do activity initialising here.
        /// </summary>
        /// <param name="savedInstanceState">Saved instance state.</param>
        protected override void OnErrorShowingCreate(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.Search); // Set activity layout
            SetTitle(Resource.String.SearchTitle);

            // Create control references
            txtSearchQuery = FindViewById<EditText>(Resource.Id.txtSearchQuery);
            // The last query and search mode are kept on the app manager, so reopening the screen
            // restores them.
            txtSearchQuery.Text = ReaderManager.AppManager.SearchQuery;
            txtSearchQuery.SetOnEditorActionListener(this);

            // The keyboard is shown only when the query box actually took focus.
            if (txtSearchQuery.RequestFocus())
            {
                Window.SetSoftInputMode(SoftInput.StateVisible);
            }

            btnSubmitQuery = FindViewById<ImageButton>(Resource.Id.btnSubmitQuery);
            btnSubmitQuery.Click += OnErrorShowingEvent((s, e) => BtnSubmitQuery_Click(s, e));

            chkSearchMode = FindViewById<CheckBox>(Resource.Id.chkSearchMode);
            chkSearchMode.Checked = ReaderManager.AppManager.SearchAdvanced;

            prgSearchResults = FindViewById<ProgressBar>(Resource.Id.prgSearchResults);

            lstSearchResults = FindViewById<global::Android.Support.V7.Widget.ListViewCompat>(Resource.Id.lstSearchResults);
            // MultipleModal makes a long press start the contextual action mode with this activity
            // as its listener, while a plain tap still raises ItemClick.
            lstSearchResults.ChoiceMode = ChoiceMode.MultipleModal;
            lstSearchResults.SetMultiChoiceModeListener(this);
            lstSearchResults.ItemClick += OnErrorShowingEvent<AdapterView.ItemClickEventArgs>(LstSearchResults_ItemClick);

            // Create list of search results
            searchResults = new List<Tuple<Reference, string, string>>();
        }

        /// <summary>
        /// The activity is resuming. Do any resume processing here.
        /// </summary>
        protected override void OnErrorShowingResume()
        {
            Passage psg = ReaderManager.AppManager.SearchRange;
            // A new range fragment is built on every resume from the stored range, so a range
            // changed elsewhere shows up here.
            psgSearchRange = PassageFragment.NewInstance(ReaderManager.AppManager.SelectedTranslation, psg.Begin, psg.End);
            psgSearchRange.PassageChanged += OnErrorShowingEvent((s, e) => PsgSearchRange_PassageChanged(s, e));

            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.passage_fragment, psgSearchRange).Commit();

            UpdateUi();

            base.OnErrorShowingResume();
        }

        /// <summary>
        /// The activity is stopping. Please reset the search (if applicable).
        /// </summary>
        protected override void OnStop()
        {
            // Dropping the token source on stop cancels a search still running, and lets a later
            // search start with a fresh one.
            ReaderManager.AppManager.SearchCts = null;

            base.OnStop();
        }

        private void PsgSearchRange_PassageChanged(object sender, EventArgs e)
        {
            ReaderManager.AppManager.SearchRange = psgSearchRange.GetPassage();
        }

        private void BtnSubmitQuery_Click(object sender, EventArgs e)
        {
            Search();
        }

        private void LstSearchResults_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Taps map to the adapter currently bound, which UpdateUi replaces after each search.
            Reference searchResult = lstSearchResultsAdapter[e.Position].Item1;

            ReaderManager.AppManager.SelectedPassages = new List<Passage>
            {
                new Passage(searchResult, searchResult)
            };

            Finish();
        }

        private async void Search()
        {
            // Hide the keyboard.
            if (CurrentFocus != null)
            {
                // Hiding goes through the focused view's window token; with nothing focused there
                // is no token and the step is skipped.
                var imm = GetSystemService(InputMethodService) as InputMethodManager;
                imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, 0);
            }

            // Each search gets a new token source, which cancels the one before. Only the work
            // checks the token, so a search cancelled before it starts ends quietly.
            ReaderManager.AppManager.SearchCts = new CancellationTokenSource();
            CancellationToken token = ReaderManager.AppManager.SearchCts.Token;
            await Task.Run(
                () =>
                {
                    try
                    {
                        // The query and mode are read and stored before searching so the manager
                        // searches with what is on screen.
                        ReaderManager.AppManager.SearchQuery = txtSearchQuery.Text;
                        ReaderManager.AppManager.SearchAdvanced = chkSearchMode.Checked;

                        // The search runs off the UI thread; the progress callback may be called
                        // from there, so every view change goes back through RunOnUiThread.
                        var results = ReaderManager.AppManager.SearchAndGetSearchResults(
                            progress =>
                            {
                                RunOnUiThread(
                                    () =>
                                    {
                                        try
                                        {
                                            prgSearchResults.Visibility = ViewStates.Visible;
                                            // A negative progress value means the total is not yet
                                            // known, so the bar spins instead of filling.
                                            if (progress >= 0)
                                            {
                                                prgSearchResults.Indeterminate = false;
                                                prgSearchResults.SetProgress(progress, true);
                                            }
                                            else
                                            {
                                                prgSearchResults.Indeterminate = true;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            ShowError(ex, false);
                                        }
                                    });
                            },
                            token);
                        RunOnUiThread(
                            () =>
                            {
                                try
                                {
                                    // A search cancelled by a newer one, or by leaving the screen,
                                    // shows nothing.
                                    if (token.IsCancellationRequested)
                                    {
                                        return;
                                    }

                                    searchResults = results;
                                    // An empty result list shows an information dialog, but
                                    // UpdateUi still runs so the old hits are cleared.
                                    if (!searchResults.Any())
                                    {
                                        var builder = new global::Android.Support.V7.App.AlertDialog.Builder(this);
                                        builder.SetTitle(Resource.String.SearchNoResultsDialogTitle);
                                        builder.SetIcon(global::Android.Resource.Drawable.IcDialogInfo);
                                        builder.SetMessage(Resource.String.SearchNoResultsDialogMessage);
                                        builder.SetPositiveButton(
                                            Resource.String.DialogButtonOk,
                                            (s, ea) => { });
                                        builder.Create().Show();
                                    }

                                    UpdateUi();
                                }
                                catch (Exception ex)
                                {
                                    ShowError(ex, false);
                                }
                            });
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        RunOnUiThread(
                            () =>
                            {
                                // After a failure the token source is cleared and the list
                                // rebuilt; an error from UpdateUi is swallowed so the original
                                // error is the one shown.
                                ReaderManager.AppManager.SearchCts = null;

                                try
                                {
                                    UpdateUi();
                                }
                                catch
                                {
                                    // ignored
                                }

                                ShowError(ex, false);
                            });
                    }
                }).ConfigureAwait(false);
        }

        private void UpdateUi()
        {
            // The adapter is rebuilt from the current results rather than refreshed, because the
            // adapter wraps the list it is given.
            prgSearchResults.Visibility = ViewStates.Invisible;
            lstSearchResultsAdapter = new ReferenceCollectionAdapter(this, searchResults);
            lstSearchResults.Adapter = lstSearchResultsAdapter;
        }
    }
}
