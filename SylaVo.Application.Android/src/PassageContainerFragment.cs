/*
 * Edits a list of passages for one translation. NewInstance packs the translation id, app id and
 * each passage's verse ids into the fragment arguments, view creation rebuilds entities and
 * passages from them, and each resume lays out one child PassageFragment per passage. Child
 * changes, the add button and child remove buttons update the shared passages list and raise
 * PassageContainerChanged, while the other buttons only forward their clicks as events. Each child
 * is identified by its position in that list, so passages and passageFrags must stay in the same
 * order. GetPassages exposes the list read-only, optionally sorted and merged.
 */
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Java.Interop;
using SylaVo.BusinessLogic.BusinessObjects;
using SylaVo.DataAccess;
using SylaVo.DataAccess.Models.Entities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SylaVo.Application.Android
{
	public class PassageContainerFragment : MiroviaAppFragment
	{
		#region Constants, Fields, Events

		/// <summary>
		/// Bundle keys written by NewInstance and read back in OnErrorShowingCreateView.
		/// </summary>
		private const string TranslationIdKey = "TRANSLATION_ID";
		private const string AppIdKey = "APP_ID";
		private const string PassageParcelsKey = "PASSAGES_PARCEL";

		/// <summary>
		/// Child fragments from the last resume, in the same order as passages; each was given its
		/// index here as its passage id.
		/// </summary>
		private readonly IList<PassageFragment> passageFrags = new List<PassageFragment>();
		private TranslationEntity translationEntity;
		private AppEntity appEntity;
		/// <summary>
		/// Set only when view creation finds the translation, and cleared again in OnDestroyView.
		/// </summary>
		private IList<Passage> passages;
		private Button btnSelectTranslation;
		private ImageButton btnSelectRecentPassage;
		private LinearLayout grpContainer;
		private FloatingActionButton btnAddPassage;
		private Button btnCancel;
		private Button btnOk;

		public event EventHandler ClickSelectTranslation;
		public event EventHandler ClickSelectRecentPassage;
		public event EventHandler PassageContainerChanged;
		public event EventHandler ClickCancel;
		public event EventHandler ClickOk;

		#endregion

		public static PassageContainerFragment NewInstance(TranslationEntity translation, AppEntity app,
			IEnumerable<Passage> passages)
		{
			var container = new PassageContainerFragment();

			var args = new Bundle();
			// A null translation or app is stored as id 0; the repository lookup of that id at
			// view creation decides what the fragment shows.
			args.PutInt(TranslationIdKey, translation?.Id ?? 0);
			args.PutInt(AppIdKey, app?.Id ?? 0);
			// Only verse ids travel in the bundle, through ParcelablePassage; full passages are
			// rebuilt from the repository when the view is created.
			var parcelablePassages = passages.Select(passage => new ParcelablePassage(passage));
			args.PutParcelableArrayList(PassageParcelsKey, parcelablePassages.ToArray());

			container.Arguments = args;
			return container;
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();

			// Entities and passages are dropped with the view and reloaded from Arguments at the
			// next view creation, so list edits made since NewInstance are not restored.
			translationEntity = null;
			passages = null;
		}

		#region Methods

		/// <summary>
		/// With sort true and a non-empty list, returns the list built from Passage.SortAndMerge;
		/// otherwise it wraps the live list, so later edits show through the returned collection.
		/// </summary>
		public IReadOnlyCollection<Passage> GetPassages(bool sort = false)
		{
			var resultPassages = sort && (passages?.Any() == true) ?
				Passage.SortAndMerge(passages).ToList() : passages;
			return new ReadOnlyCollection<Passage>(resultPassages);
		}

		protected override View OnErrorShowingCreateView(LayoutInflater inflater, ViewGroup container,
			Bundle savedInstanceState)
		{
			// Children are reached by position, so these indices must match the PassageContainer
			// layout: title bar at 0 (translation button at 1, recent-passage button at 3), scroll
			// view at 1, add button at 2, bottom bar at 3.
			var containerView = inflater.Inflate(Resource.Layout.PassageContainer, container, false) as
				LinearLayout;
			var titleBar = containerView.GetChildAt(0) as LinearLayout;
			btnSelectTranslation = titleBar.GetChildAt(1) as Button;
			btnSelectTranslation.Click += MiroviaAppActivity.OnErrorShowingEvent(Context, BtnSelectTranslation_Click);
			btnSelectRecentPassage = titleBar.GetChildAt(3) as ImageButton;
			btnSelectRecentPassage.Click += MiroviaAppActivity.OnErrorShowingEvent(Context, BtnSelectRecentPassage_Click);
			var scrollView = containerView.GetChildAt(1) as NestedScrollView;
			grpContainer = scrollView.GetChildAt(0) as LinearLayout;
			btnAddPassage = containerView.GetChildAt(2) as FloatingActionButton;
			btnAddPassage.Click += MiroviaAppActivity.OnErrorShowingEvent(Context, BtnAddPassage_Click);
			var bottomBar = containerView.GetChildAt(3) as LinearLayout;
			btnCancel = bottomBar.GetChildAt(0) as Button;
			btnCancel.Click += MiroviaAppActivity.OnErrorShowingEvent(Context, BtnCancel_Click);
			btnOk = bottomBar.GetChildAt(1) as Button;
			btnOk.Click += MiroviaAppActivity.OnErrorShowingEvent(Context, BtnOk_Click);

			// Checked after the buttons are wired; the throw reaches the sealed OnCreateView,
			// which reports it and returns no view.
			if (Arguments == null)
			{
				throw new InvalidOperationException("No PassageContainerFragment arguments");
			}

			translationEntity = MiroviaRepository.AppSystemRepo.GetTranslation(Arguments.GetInt(TranslationIdKey));
			// Passages are unpacked only when the translation is found; otherwise passages stays
			// null and resume hides passage editing.
			if (translationEntity != null)
			{
				var parcelablePassages = Arguments.GetParcelableArrayList(PassageParcelsKey);
				// Each entry is a ParcelablePassage written by NewInstance, and GetPassage looks
				// its verses up again.
				passages = parcelablePassages.Cast<ParcelablePassage>()
					.Select(parcelablePassage => parcelablePassage.GetPassage()).ToList();
			}
			appEntity = MiroviaRepository.AppSystemRepo.GetApp(Arguments.GetInt(AppIdKey));

			return containerView;
		}

		protected override void OnErrorShowingResume()
		{
			var transaction = ChildFragmentManager.BeginTransaction();
			// Old passage fragments are removed in the same transaction that adds the new ones, and
			// their containers go with them, so a resume never shows both sets.
			foreach (var passageFrag in passageFrags)
			{
				transaction.Remove(passageFrag);
			}
			grpContainer.RemoveAllViews();
			if (translationEntity != null)
			{
				btnSelectTranslation.Text = translationEntity.Abbrev;
				// Recent picks are offered only when an app was found and the repository has at
				// least one pick for it.
				btnSelectRecentPassage.Enabled = appEntity != null &&
					MiroviaRepository.AppSystemRepo.GetRecentPassagePicks(appEntity).Any();
				btnAddPassage.SetVisibility(ViewStates.Visible);

				// Cleared before rebuilding so each new child's index, taken from
				// passageFrags.Count, equals its passage's position: three passages get ids 0, 1
				// and 2.
				passageFrags.Clear();
				foreach (var passage in passages)
				{
					// A freshly generated id gives each passage its own container, so Replace puts
					// exactly one fragment in each.
					var newPassageContainerId = View.GenerateViewId();
					var newPassageContainer = new LinearLayout(Context);
					newPassageContainer.Id = newPassageContainerId;
					grpContainer.AddView(newPassageContainer);

					var newPassageFrag = PassageFragment.NewInstance(translationEntity, passage.Begin,
						passage.End, passageFrags.Count);
					transaction.Replace(newPassageContainerId, newPassageFrag);
					// The container subscribes to each child as it is created, so it hears every
					// child's change and remove.
					newPassageFrag.PassageChanged += MiroviaAppActivity.OnErrorShowingEvent(Context, Frag_PassageChanged);
					newPassageFrag.PassageRemoved += MiroviaAppActivity.OnErrorShowingEvent<PassageRemovedEventArgs>(Context,
						Frag_PassageRemoved);
					passageFrags.Add(newPassageFrag);
				}
			}
			else
			{
				// Without a translation there are no passages to edit, so recent picks are
				// disabled and the add button is hidden.
				btnSelectRecentPassage.Enabled = false;
				btnAddPassage.SetVisibility(ViewStates.Invisible);
			}
			transaction.Commit();
		}

		#endregion


		#region Event Handlers

		private void BtnSelectTranslation_Click(object sender, EventArgs e)
		{
			ClickSelectTranslation?.Invoke(this, e);
		}

		private void BtnSelectRecentPassage_Click(object sender, EventArgs e)
		{
			ClickSelectRecentPassage?.Invoke(this, e);
		}

		private void Frag_PassageChanged(object sender, EventArgs e)
		{
			// The whole list is rebuilt from the children in their order rather than patched, so
			// it does not matter which child raised the event.
			passages.Clear();
			foreach (var passageFrag in passageFrags)
			{
				passages.Add(passageFrag.GetPassage());
			}
			PassageContainerChanged?.Invoke(this, e);
		}

		private void BtnAddPassage_Click(object sender, EventArgs e)
		{
			// Only the list changes here; the new passage gets a fragment when
			// OnErrorShowingResume next lays out passages.
			passages.Add(new Passage(false));
			PassageContainerChanged?.Invoke(this, e);
		}

		private void Frag_PassageRemoved(object sender, PassageRemovedEventArgs e)
		{
			// PassageId is the child's index from the last resume; removing the second of three
			// passages, for example, removes passages[1].
			passages.RemoveAt(e.PassageId);
			PassageContainerChanged?.Invoke(this, e);
		}

		private void BtnCancel_Click(object sender, EventArgs e)
		{
			ClickCancel?.Invoke(this, e);
		}

		private void BtnOk_Click(object sender, EventArgs e)
		{
			ClickOk?.Invoke(this, e);
		}

		#endregion

		/// <summary>
		/// Parcelable form of a passage that holds just its begin and end verse ids, so passages
		/// can sit in a fragment's argument bundle.
		/// </summary>
		private sealed class ParcelablePassage : Java.Lang.Object, IParcelable
		{
			#region Constants, Fields

			/// <summary>
			/// Exposes the shared creator to Java under the field name CREATOR, which Android looks
			/// up when unparcelling this type.
			/// </summary>
			[ExportField("CREATOR")]
			public static GenericParcelableCreator<ParcelablePassage> GetCreator() => Creator;
			private static readonly GenericParcelableCreator<ParcelablePassage> Creator =
				new GenericParcelableCreator<ParcelablePassage>(parcel => new ParcelablePassage(parcel));

			private readonly int beginVerseId;
			private readonly int endVerseId;

			#endregion

			#region Constructors

			/// <summary>
			/// Required by the new() constraint of GenericParcelableCreator.
			/// </summary>
			public ParcelablePassage() : base() { }

			public ParcelablePassage(Passage passage) : base()
			{
				beginVerseId = passage.Begin.Verse.Id;
				endVerseId = passage.End.Verse.Id;
			}

			public ParcelablePassage(Parcel parcel) : base()
			{
				// Reads in the same order WriteToParcel writes, begin id first, then end id.
				beginVerseId = parcel.ReadInt();
				endVerseId = parcel.ReadInt();
			}

			#endregion


			#region IParcelable Members

			public int DescribeContents()
			{
				return 0;
			}

			public void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags)
			{
				dest.WriteInt(beginVerseId);
				dest.WriteInt(endVerseId);
			}

			#endregion

			#region Methods

			public Passage GetPassage()
			{
				// Each call queries the repository afresh and returns a new Passage.
				return new Passage(new Reference(MiroviaRepository.AppSystemRepo.GetVerse(beginVerseId)),
					new Reference(MiroviaRepository.AppSystemRepo.GetVerse(endVerseId)));
			}

			#endregion
		}

	}
}
