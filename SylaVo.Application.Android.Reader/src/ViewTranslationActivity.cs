using SylaVo.BusinessLogic.Reader;
using Android.App;
using Android.OS;
using SylaVo.DataAccess.Models.Entities;

namespace SylaVo.Application.Android.Reader
{
    /// <summary>
    /// The activity that provides configuration information about a given translation.
    /// </summary>
    [Activity(Label = "ViewTranslationActivity")]
    public class ViewTranslationActivity : MiroviaAppActivity
    {
        /// <summary>
        /// The translation ID.
        /// </summary>
        private int translationId;

        /// <summary>
        /// The translation entity.
        /// </summary>
        private TranslationEntity translationEntity;

        /// <summary>
        /// The view translation container fragment.
        /// </summary>
        private ViewTranslationContainerFragment vtcFrag;

        /// <summary>
        /// The activity is initialising. Do activity initialising here.
        /// </summary>
        /// <param name="savedInstanceState">Saved instance state.</param>
        protected override void OnErrorShowingCreate(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.ViewTranslation);
            SetTitle(Resource.String.ViewTranslationTitle);
            // A missing "id" extra gives 0, which is then passed to the translation lookup.
            translationId = Intent.GetIntExtra("id", 0);
        }

        /// <summary>
        /// The activity is resuming. Do any resume processing here.
        /// </summary>
        protected override void OnErrorShowingResume()
        {
            // The translation is read again on every resume, so changes made while the screen was
            // hidden appear here.
            translationEntity = ReaderManager.AppManager.GetTranslation(translationId);
            var transaction = SupportFragmentManager.BeginTransaction();

            // Remove any fragments
            if (vtcFrag != null)
            {
                transaction.Remove(vtcFrag);
            }

            // The fragment is given the entity's Id, so a null result from the lookup fails here.
            vtcFrag = ViewTranslationContainerFragment.NewInstance(translationEntity.Id);
            transaction.Replace(Resource.Id.view_translation_container, vtcFrag);
            transaction.Commit();
        }

        /// <summary>
        /// The activity is destroying. Clean-up work here.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Garbage collection
            vtcFrag = null;
        }
    }
}
