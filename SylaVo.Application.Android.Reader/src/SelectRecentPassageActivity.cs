using Android.App;
using Android.Content;
using Android.Widget;
using Android.OS;
using SylaVo.BusinessLogic.Reader;

namespace SylaVo.Application.Android.Reader
{
    /// <summary>
    /// The activity that indicates a recently-viewed passage to facilitate direct navigation.
    /// </summary>
    [Activity]
    public class SelectRecentPassageActivity : MiroviaAppActivity
    {
        /// <summary>
        /// The 'recent jump - passage index' extras key.
        /// </summary>
        public const string RecentPassageIndex = "RECENT_PASSAGE_INDEX";

        /// <summary>
        /// The recent passage container fragment.
        /// </summary>
        private RecentPassageContainerFragment rpcFrag;

        /// <summary>
        /// The <see cref="Activity"/> is performing the create initialisation.
        /// </summary>
        /// <param name="savedInstanceState">Saved Instance State.</param>
        protected override void OnErrorShowingCreate(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.SelectRecent);
            SetTitle(Resource.String.QuickNavRecentJumpLabel);
        }

        /// <summary>
        /// The <see cref="Activity"/> is resuming.
        /// </summary>
        protected override void OnErrorShowingResume()
        {
            // Each resume removes the old fragment and creates a new one, so the list reflects
            // recent passages changed while the screen was hidden.
            global::Android.Support.V4.App.FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();

            // Remove any fragments
            if (rpcFrag != null)
            {
                transaction.Remove(rpcFrag);
            }

            // Create a new container fragment
            if (ReaderManager.AppManager.SelectedTranslation != null)
            {
                rpcFrag = RecentPassageContainerFragment.NewInstance(ReaderManager.AppManager.SelectedTranslation, ReaderManager.AppManager.RunningApp);
                transaction.Replace(Resource.Id.recent_passage_container, rpcFrag);
                // The handler is attached to the new fragment only; the removed one is dropped
                // along with its handler.
                rpcFrag.ItemClickRecentPassages += OnErrorShowingEvent<AdapterView.ItemClickEventArgs>(RpcFrag_ItemClickRecentPassages);
            }

            transaction.Commit();
        }

        /// <summary>
        /// The <see cref="Activity"/> is destroying. Clean-up work here.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Garbage collection
            rpcFrag = null;
        }

        /// <summary>
        /// A recent passage has been chosen in the list. Return it as a result and finish.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void RpcFrag_ItemClickRecentPassages(object sender, AdapterView.ItemClickEventArgs e)
        {
            var result = new Intent();
            // The caller gets the list position of the chosen passage, not the passage itself, so
            // it must read the same recent list in the same order.
            result.PutExtra(RecentPassageIndex, e.Position);
            SetResult(global::Android.App.Result.Ok, result);
            Finish();
        }
    }
}
