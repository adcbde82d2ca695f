/*
 * Lets the user build and confirm the set of passages to read, using a fragment that is torn down
 * and rebuilt after every change. The working list lives in passageContainer, which starts from
 * the app manager's selected passages. It is then replaced by the fragment's own edits or by a
 * pick from the recent-passages screen. Only the Ok handler writes the list back to the app
 * manager; Cancel just closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Widget;
using SylaVo.BusinessLogic.BusinessObjects;
using SylaVo.BusinessLogic.Reader;
using SylaVo.DataAccess.Models.Entities;

namespace SylaVo.Application.Android.Reader
{
	[Activity(Label = "SelectPassageActivity", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]			
	public class SelectPassageActivity : MiroviaAppActivity
	{
		/// <summary>
		/// Request code that ties the recent-passage result back to the screen that asked for it.
		/// </summary>
		private const int GetRecentPassageRequest = 1;
		
		/// <summary>
		/// Working copy of the selection; it stays null until UpdateUi first fills it.
		/// </summary>
		private IReadOnlyCollection<Passage> passageContainer;
		private PassageContainerFragment pcFrag;

		protected override void OnErrorShowingCreate(Bundle savedInstanceState)
		{
			SetContentView(Resource.Layout.SelectPassageLayout);
			SetTitle(Resource.String.selectPassageActLabel);
		}

		protected override void OnErrorShowingResume()
		{
			UpdateUi();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			pcFrag = null;
		}

		protected override void OnErrorShowingActivityResult(int requestCode, Result resultCode, Intent data)
		{
			// A cancelled pick, or any other request, leaves the current list unchanged.
			if (requestCode == GetRecentPassageRequest && resultCode == Result.Ok)
			{
				var recents = ReaderManager.AppManager.GetRecentPassagePicks();
				// With no extra the index falls back to 0; an index past the end of the recents is
				// ignored.
				var index = data.GetIntExtra(SelectRecentPassageActivity.RecentPassageIndex, 0);
				if (index < recents.Count)
				{
					passageContainer = Passage.ParsePassageId(recents.ElementAt(index).PassageId).ToList();
					UpdateUi();
				}
			}
		}

		private void UpdateUi()
		{
			// Only the first call reads from the app manager, so later rebuilds keep local edits.
			if (passageContainer == null)
			{
				passageContainer = ReaderManager.AppManager.SelectedPassages;
			}
			var transaction = SupportFragmentManager.BeginTransaction();

			// The old fragment is removed before a new one is built, so only one holds the list.
			if (pcFrag != null)
			{
				transaction.Remove(pcFrag);
			}
			pcFrag = PassageContainerFragment.NewInstance(ReaderManager.AppManager.SelectedTranslation, ReaderManager.AppManager.RunningApp, passageContainer);
			transaction.Replace(Resource.Id.PassageListContainer, pcFrag);

			// The handlers are hooked to the new fragment before the commit, so it can raise
			// events as soon as it appears.
			pcFrag.ClickSelectTranslation += OnErrorShowingEvent(Frag_ClickSelectTranslation);
			pcFrag.ClickSelectRecentPassage += OnErrorShowingEvent(Frag_ClickSelectRecentPassage);
			pcFrag.PassageContainerChanged += OnErrorShowingEvent(Frag_PassageContainerChanged);
			pcFrag.ClickCancel += OnErrorShowingEvent(Frag_ClickCancel);
			pcFrag.ClickOk += OnErrorShowingEvent(Frag_ClickOk);

			transaction.Commit();
		}

		private void Frag_PassageContainerChanged(object sender, EventArgs e)
		{
			// Rebuilding from the fragment's own passages keeps the working copy and the view in
			// step.
			passageContainer = pcFrag.GetPassages(false);
			UpdateUi();
		}

		private void Frag_ClickSelectTranslation(object sender, EventArgs e)
		{
			StartActivity(typeof(SelectTranslationActivity));
		}

		private void Frag_ClickSelectRecentPassage(object sender, EventArgs e)
		{
			StartActivityForResult(typeof(SelectRecentPassageActivity), GetRecentPassageRequest);
		}

		private void Frag_ClickCancel(object sender, EventArgs e)
		{
			Finish();
		}

		private void Frag_ClickOk(object sender, EventArgs e)
		{
			ReaderManager.AppManager.SelectedPassages = pcFrag.GetPassages(true);
			Finish();
		}
	}
}
