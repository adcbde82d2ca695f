/*
 * Shows one app's recent passage picks as a list of reference strings written in one translation,
 * and passes list taps on to subscribers through ItemClickRecentPassages. NewInstance keeps only
 * the translation and app ids in the argument bundle. The create-view override reads the ids back,
 * loads both entities and builds the string list. The resume override then binds that list to the
 * ListViewCompat through a new adapter, so create-view must run before it.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Support.V4.Widget;
using Android.Support.V4.App;
using Android.Support.Design.Widget;
using Android.Widget;
using Android.Runtime;
using Android.Support.Design.Internal;
using Android.Support.V4.View;
using Android.Views;
using Android.Views.InputMethods;

using Android.Content;
using Java.IO;
using Android.Content.PM;
using Android.Provider;
using SylaVo.BusinessLogic.BusinessObjects;
using SylaVo.Data.SqlContentProvider;
using SylaVo.DataAccess;
using SylaVo.DataAccess.Models.Entities;

namespace SylaVo.Application.Android
{
    [Activity]
    public class RecentPassageContainerFragment : MiroviaAppFragment
    {
        public const string RecentPassageIndex = "RECENT_PASSAGE_INDEX";
        private const string TranslationIdKey = "TRANSLATION_ID";
        private const string AppIdKey = "APP_ID";

        /// <summary>
        /// Display strings in the order GetRecentPassagePicks returns them; a click position counts
        /// into this list.
        /// </summary>
        IList<string> recentPassages;

	    ListViewCompat lstRecentPassages;
        StringCollectionAdapter lstRecentPassagesAdapter;

        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClickRecentPassages;

        /// <summary>
        /// A null translation or app is stored as id 0, and the repository decides what id 0 loads.
        /// </summary>
        public static RecentPassageContainerFragment NewInstance(TranslationEntity translation, AppEntity app)
        {
            var fragment = new RecentPassageContainerFragment();
            var bundle = new Bundle();
            bundle.PutInt(TranslationIdKey, translation?.Id ?? 0);
            bundle.PutInt(AppIdKey, app?.Id ?? 0);
            fragment.Arguments = bundle;
            return fragment;
        }

        protected override View OnErrorShowingCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
	    {
	        var view = inflater.Inflate(Resource.Layout.RecentPassageContainer, container, false) as LinearLayout;
	        // The list is taken by position as the root's first child, so the layout must keep it
	        // at index 0.
	        lstRecentPassages = (view.GetChildAt(0) as ListViewCompat);
	        lstRecentPassages.ItemClick += MiroviaAppActivity.OnErrorShowingEvent<AdapterView.ItemClickEventArgs>(Context, LstRecentPassages_ItemClick);

	        if (Arguments == null)
	            throw new InvalidOperationException("No RecentPassageContainerFragment arguments");

            var translationId = Arguments.GetInt(TranslationIdKey);
	        var translation = MiroviaRepository.AppSystemRepo.GetTranslation(translationId);
	        var appId = Arguments.GetInt(AppIdKey);
	        var app = MiroviaRepository.AppSystemRepo.GetApp(appId);

	        // Each pick's PassageId is parsed into a passage and then turned into reference text
	        // in the loaded translation.
	        recentPassages = MiroviaRepository.AppSystemRepo.GetRecentPassagePicks(app).Select(p => Passage.GetRefText(Passage.ParsePassageId(p.PassageId), translation, false)).ToList();
	        return view;
	    }

    	protected override void OnErrorShowingResume()
    	{
            // Each resume builds a new adapter over the list made once in create-view.
            lstRecentPassagesAdapter = new StringCollectionAdapter(Activity, recentPassages);
    	    lstRecentPassages.Adapter = lstRecentPassagesAdapter;
    	}

        private void LstRecentPassages_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Raised again with this fragment as sender; e.Position counts into recentPassages.
            ItemClickRecentPassages?.Invoke(this, e);
        }
    }
}
