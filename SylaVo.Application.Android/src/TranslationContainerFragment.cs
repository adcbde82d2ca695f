/*
 * Lists translation names given at creation and turns user actions into events for the host. A
 * tap, or the context menu's select item, raises ClickSelectTranslation; the view and delete items
 * raise their own events, and the floating add button raises ClickAddTranslation. The names go
 * through the argument bundle together with a read-only flag. In read-only mode create-view hides
 * the add button and registers neither the context menu nor the button's click handler, so only
 * tap-to-select is left. Positions in the event args count into the list as it was given to
 * NewInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using SylaVo.BusinessLogic.BusinessObjects;
using SylaVo.DataAccess;
using SylaVo.DataAccess.Models.Entities;
using File = System.IO.File;

namespace SylaVo.Application.Android
{
    [Activity]
    public class TranslationContainerFragment : MiroviaAppFragment
    {
        private const string TranslationsKey = "TRANSLATIONS";
        private const string IsReadOnlyKey = "IS_READ_ONLY_KEY";
        /// <summary>
        /// Filled from the bundle in create-view and bound to the adapter on each resume.
        /// </summary>
        private IList<string> translations;
        private bool isReadOnly;

        ListViewCompat lstTranslations;
        StringCollectionAdapter lstTranslationsAdapter;
        FloatingActionButton btnAddTranslation;

        public event EventHandler ClickAddTranslation;
        public event EventHandler<TranslationSelectedEventArgs> ClickSelectTranslation;
        public event EventHandler<TranslationSelectedEventArgs> ClickViewTranslation;
        public event EventHandler<TranslationSelectedEventArgs> ClickDeleteTranslation;

        public static TranslationContainerFragment NewInstance(IEnumerable<string> translations, bool isReadOnly = false)
        {
            var fragment = new TranslationContainerFragment();
            var bundle = new Bundle();
            // ToList turns the sequence into a list the bundle can store, so translations must not
            // be null here.
            bundle.PutStringArrayList(TranslationsKey, translations.ToList());
            bundle.PutBoolean(IsReadOnlyKey, isReadOnly);
            fragment.Arguments = bundle;
            return fragment;
        }

        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            base.OnCreateContextMenu(menu, v, menuInfo);
            Activity.MenuInflater.Inflate(Resource.Menu.TranslationMenu, menu);
        }

        public override bool OnContextItemSelected(IMenuItem item)
        {
            // The list is the only view this class registers for a context menu, so MenuInfo holds
            // the position of the long-pressed row.
            var position = (item.MenuInfo as AdapterView.AdapterContextMenuInfo).Position;
            switch (item.ItemId)
            {
                // Select goes through the same SelectTranslation path as a plain tap; an id that
                // matches no case does nothing here.
                case int id when id == Resource.Id.action_select_translation:
                    SelectTranslation(position);
                    break;
                case int id when id == Resource.Id.action_view_translation:
                    ClickViewTranslation?.Invoke(this, new TranslationSelectedEventArgs(position));
                    break;
                case int id when id == Resource.Id.action_delete_translation:
                    ClickDeleteTranslation?.Invoke(this, new TranslationSelectedEventArgs(position));
                    break;
            }
            // The base result is returned for every item, whether a case handled it or not.
            return base.OnContextItemSelected(item);
        }

        protected override View OnErrorShowingCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.TranslationContainer, container, false) as LinearLayout;
            // The list and the add button sit inside a FrameLayout at root index 0, with the list
            // at child 0 and the button at child 1.
            var frameLayout = (view.GetChildAt(0) as FrameLayout);
            lstTranslations = (frameLayout.GetChildAt(0) as ListViewCompat);
            lstTranslations.ItemClick += MiroviaAppActivity.OnErrorShowingEvent<AdapterView.ItemClickEventArgs>(Context, LstTranslations_ItemClick);
            btnAddTranslation = (frameLayout.GetChildAt(1) as FloatingActionButton);

            if (Arguments == null)
                throw new InvalidOperationException("No TranslationContainerFragment arguments");
            translations = Arguments.GetStringArrayList(TranslationsKey);
            isReadOnly = Arguments.GetBoolean(IsReadOnlyKey);

            if (isReadOnly)
            {
                // Invisible, unlike Gone, still keeps the button's space in the layout.
                btnAddTranslation.Visibility = ViewStates.Invisible;
            }
            else
            {
                // Only editable lists get the long-press menu, so view and delete can't be reached
                // in read-only mode.
                RegisterForContextMenu(lstTranslations);
                btnAddTranslation.Click += MiroviaAppActivity.OnErrorShowingEvent(Context, BtnAddTranslation_Click);
            }
            return view;
        }

        protected override void OnErrorShowingResume()
        {
            // Each resume builds a new adapter over the names read in create-view.
            lstTranslationsAdapter = new StringCollectionAdapter(Activity, translations);
            lstTranslations.Adapter = lstTranslationsAdapter;
        }

        private void LstTranslations_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            SelectTranslation(e.Position);
        }

        private void BtnAddTranslation_Click(object sender, EventArgs e)
        {
            ClickAddTranslation?.Invoke(this, e);
        }

        /// <summary>
        /// Taps and the menu's select item both end here, so both raise the same event with the
        /// same position.
        /// </summary>
        private void SelectTranslation(int translationPosition)
        {
            ClickSelectTranslation?.Invoke(this, new TranslationSelectedEventArgs(translationPosition));
        }
    }
}
