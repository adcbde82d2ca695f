/*
 * Shows the name, abbreviation, info and OSIS URL of one translation loaded by id. NewInstance
 * puts the id in the argument bundle, and the create-view override finds the three labels and
 * loads the entity. The resume override writes the text, so it depends on create-view having run
 * first.
 */
using System;
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using SylaVo.DataAccess;
using SylaVo.DataAccess.Models.Entities;

namespace SylaVo.Application.Android
{
    [Activity(Label = "ViewTranslationActivity")]
    public class ViewTranslationContainerFragment : MiroviaAppFragment
    {
        private const string TranslationIdKey = "TRANSLATION_ID";

        private TranslationEntity translationEntity;

        TextView lblTranslationName;
        TextView lblTranslationInfo;
        TextView lblTranslationOsisUrl;

        public static ViewTranslationContainerFragment NewInstance(int translationId)
        {
            var fragment = new ViewTranslationContainerFragment();
            var bundle = new Bundle();
            bundle.PutInt(TranslationIdKey, translationId);
            fragment.Arguments = bundle;
            return fragment;
        }

        protected override View OnErrorShowingCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.ViewTranslationContainer, container, false) as LinearLayout;
            // The labels are found by position at root children 1, 3 and 5, so reordering the
            // layout's children breaks these casts.
            lblTranslationName = (view.GetChildAt(1) as TextView);
            lblTranslationInfo = (view.GetChildAt(3) as TextView);
            lblTranslationOsisUrl = (view.GetChildAt(5) as TextView);

            if (Arguments == null)
                throw new InvalidOperationException("No RecentPassageContainerFragment arguments");
            var translationId = Arguments.GetInt(TranslationIdKey);
            // The entity is loaded once per view creation and reused on every resume.
            translationEntity = MiroviaRepository.AppSystemRepo.GetTranslation(translationId);

            return view;
        }

        protected override void OnErrorShowingResume()
        {
            // For example, Name "Example Bible" with Abbrev "EB" gives "Example Bible (EB)".
            lblTranslationName.Text = $"{translationEntity.Name} ({translationEntity.Abbrev})";
            lblTranslationInfo.Text = translationEntity.Info;
            lblTranslationOsisUrl.Text = translationEntity.OsisUrl.ToString();
        }
    }
}
