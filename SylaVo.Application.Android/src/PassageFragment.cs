/*
 * Edits one passage as a begin and an end reference. NewInstance stores the translation id, both
 * verse ids and an optional passage id in the arguments, view creation turns them into a
 * PassageBuilder, and each resume adds two child ReferenceFragments. When either picker changes,
 * the builder takes the new reference, the other picker is brought in line with the builder, and
 * PassageChanged is raised. The remove button raises PassageRemoved with the stored passage id and
 * is visible only when an id was given.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using SylaVo.BusinessLogic.BusinessObjects;
using SylaVo.DataAccess;
using SylaVo.DataAccess.Models.Entities;
using System;

namespace SylaVo.Application.Android
{
	public class PassageFragment : MiroviaAppFragment
	{
		#region Constants, Fields, Events

		private const string TranslationIdKey = "TRANSLATION_ID";
		private const string BeginVerseIdKey = "BEGIN_VERSE_ID";
		private const string EndVerseIdKey = "END_VERSE_ID";
		private const string PassageIdKey = "PASSAGE_ID";

		private TranslationEntity translationEntity;
		private PassageBuilder psgBuilder;
		/// <summary>
		/// -1 when NewInstance got no passage id.
		/// </summary>
		private int passageId;
		private LinearLayout grpReferencesContainer;
		private ImageButton btnRemove;
		private ReferenceFragment refBegin;
		private ReferenceFragment refEnd;

		public event EventHandler PassageChanged;
		public event EventHandler<PassageRemovedEventArgs> PassageRemoved;

		#endregion

		public static PassageFragment NewInstance(TranslationEntity translation, Reference refBegin,
			Reference refEnd, int? passageId = null)
		{
			var fragment = new PassageFragment();

			var args = new Bundle();
			// translation must be non-null; only its id and the two verse ids are stored.
			args.PutInt(TranslationIdKey, translation.Id);
			args.PutInt(BeginVerseIdKey, refBegin.Verse.Id);
			args.PutInt(EndVerseIdKey, refEnd.Verse.Id);
			// Leaving the key out makes view creation read the default -1.
			if (passageId != null)
			{
				args.PutInt(PassageIdKey, passageId.Value);
			}

			fragment.Arguments = args;
			return fragment;
		}

		#region Methods

		/// <summary>
		/// Returns null while no view exists, because psgBuilder is set only between view creation
		/// and OnDestroyView.
		/// </summary>
		public Passage GetPassage()
		{
			return psgBuilder?.Passage;
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();

			translationEntity = null;
			psgBuilder = null;
		}

		protected override View OnErrorShowingCreateView(LayoutInflater inflater, ViewGroup container,
			Bundle savedInstanceState)
		{
			var containerView = inflater.Inflate(Resource.Layout.Passage, container, false) as LinearLayout;

			if (Arguments == null)
			{
				throw new InvalidOperationException("No PassageFragment arguments");
			}

			translationEntity = MiroviaRepository.AppSystemRepo.GetTranslation(Arguments.GetInt(TranslationIdKey));
			var begin = new Reference(MiroviaRepository.AppSystemRepo.GetVerse(Arguments.GetInt(BeginVerseIdKey)));
			var end = new Reference(MiroviaRepository.AppSystemRepo.GetVerse(Arguments.GetInt(EndVerseIdKey)));
			psgBuilder = new PassageBuilder(begin, end);
			passageId = Arguments.GetInt(PassageIdKey, -1);

			// Child positions must match the Passage layout: references container at 0, remove
			// button at 2.
			grpReferencesContainer = containerView.GetChildAt(0) as LinearLayout;
			btnRemove = containerView.GetChildAt(2) as ImageButton;
			btnRemove.Click += MiroviaAppActivity.OnErrorShowingEvent(Context, BtnRemove_Click);
			// Invisible rather than gone, so the button keeps its space in the layout.
			btnRemove.Visibility = passageId != -1 ? ViewStates.Visible : ViewStates.Invisible;
			return containerView;
		}

		protected override void OnErrorShowingResume()
		{
			var transaction = ChildFragmentManager.BeginTransaction();
			// The pickers of an earlier resume, and their containers, give way to the new ones.
			if (refBegin != null) transaction.Remove(refBegin).Remove(refEnd);
			grpReferencesContainer.RemoveAllViews();
			// Begin is added before end, so it comes first in the container.
			refBegin = AddReferenceFragment(grpReferencesContainer, translationEntity, psgBuilder.Begin,
				transaction);
			refEnd = AddReferenceFragment(grpReferencesContainer, translationEntity, psgBuilder.End,
				transaction);
			// Handlers are attached only after both pickers exist, since each handler reads the
			// other picker.
			refBegin.ReferenceChanged += MiroviaAppActivity.OnErrorShowingEvent(Context, RefBegin_ReferenceChanged);
			refEnd.ReferenceChanged += MiroviaAppActivity.OnErrorShowingEvent(Context, RefEnd_ReferenceChanged);
			transaction.Commit();
		}

		/// <summary>
		/// Overridable hook that raises PassageChanged.
		/// </summary>
		protected virtual void OnPassageChanged(EventArgs e)
		{
			PassageChanged?.Invoke(this, e);
		}

		private ReferenceFragment AddReferenceFragment(ViewGroup container, TranslationEntity translationEntity,
			Reference reference, global::Android.Support.V4.App.FragmentTransaction fragTrans)
		{
			// A generated id keeps each picker's container distinct, so Replace targets only that
			// container.
			var newRefContainerId = View.GenerateViewId();
			var newRefContainer = new LinearLayout(Context);
			newRefContainer.Id = newRefContainerId;
			container.AddView(newRefContainer);

			// The picker is given the book plus chapter and verse numbers, not the verse id.
			var refFragment = ReferenceFragment.NewInstance(translationEntity, reference.Book,
				reference.Chapter.Number, reference.Verse.Number);
			fragTrans.Replace(newRefContainerId, refFragment);
			return refFragment;
		}

		#endregion

		#region Event Handlers

		private void RefBegin_ReferenceChanged(object sender, EventArgs e)
		{
			var begin = refBegin.GetReference();
			// An unchanged reference raises nothing.
			if (begin != psgBuilder.Begin)
			{
				psgBuilder.Begin = begin;
				// If the builder's End no longer matches the end picker after the assignment, the
				// end picker is set to it so both pickers show the builder's passage.
				if (refEnd.GetReference() != psgBuilder.End)
				{
					refEnd.SetReference(psgBuilder.End);
				}
				OnPassageChanged(new EventArgs());
			}
		}

		private void RefEnd_ReferenceChanged(object sender, EventArgs e)
		{
			var end = refEnd.GetReference();
			// Mirrors the begin handler with the roles of begin and end swapped.
			if (end != psgBuilder.End)
			{
				psgBuilder.End = end;
				if (refBegin.GetReference() != psgBuilder.Begin)
				{
					refBegin.SetReference(psgBuilder.Begin);
				}
				OnPassageChanged(new EventArgs());
			}
		}

		private void BtnRemove_Click(object sender, EventArgs e)
		{
			// The container uses this id as a list index; -1 is sent when none was given.
			PassageRemoved?.Invoke(this, new PassageRemovedEventArgs(passageId));
		}

		#endregion
	}
}
