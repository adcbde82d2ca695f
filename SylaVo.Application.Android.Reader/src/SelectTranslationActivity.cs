/*
 * Lists the installed translations and lets the user select, view, delete or add one by download
 * address. The list is read once in OnCreate. Each resume rebuilds the fragment from display
 * strings, and the fragment reports events by position into that same list. After a delete or a
 * finished download, Recreate runs OnCreate again so the list is read afresh. One notification
 * channel, id and builder are shared by every download, so each add reuses and resets the same
 * notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using SylaVo.BusinessLogic.Reader;
using SylaVo.DataAccess.Models.Entities;

namespace SylaVo.Application.Android.Reader
{
	[Activity]
	public class SelectTranslationActivity : MiroviaAppActivity
	{
		/// <summary>
		/// Used both to create the channel and to build notifications, so the two must match.
		/// </summary>
		private const string NotifChannelId = "READER_NOTIFS";
		private const int NotifId = 1;

		private TranslationContainerFragment tcFrag;
		private IEnumerable<TranslationEntity> translations;
		private NotificationManager notifMgr;
		private NotificationCompat.Builder notifBuilder;

		protected override void OnErrorShowingCreate(Bundle savedInstanceState)
		{
			SetContentView(Resource.Layout.TranslationContainerLayout);
			SetTitle(Resource.String.selectTransActLabel);

			try
			{
				notifMgr = GetSystemService(Context.NotificationService) as NotificationManager;

				// Notification channels exist only from Android O on; older versions skip this
				// step.
				if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
				{
					var name = GetString(Resource.String.notifLabel);
					var importance = NotificationImportance.Low;
					var channel = new NotificationChannel(NotifChannelId, name, importance);
					notifMgr.CreateNotificationChannel(channel);
				}

				notifBuilder = new NotificationCompat.Builder(this, NotifChannelId);
				notifBuilder.SetContentTitle(GetString(Resource.String.notifTitle))
					.SetSmallIcon(Resource.Drawable.Download)
					.SetOngoing(true);

				// If loading fails, the catch shows the error and uses an empty list, so resume
				// can still build the fragment.
				translations = ReaderManager.AppManager.GetTranslations();
			}
			catch (Exception ex)
			{
				ShowError(ex, false);
				translations = new List<TranslationEntity>();
			}
		}

		protected override void OnErrorShowingResume()
		{
			var transaction = SupportFragmentManager.BeginTransaction();

			if (tcFrag != null)
			{
				transaction.Remove(tcFrag);
			}

			// The fragment gets only strings such as "Name (Abbrev)"; the index it returns works
			// only because this list keeps the order of translations.
			tcFrag = TranslationContainerFragment.NewInstance(translations.Select(t => $"{t.Name} ({t.Abbrev})"), false);
			transaction.Replace(Resource.Id.TranslationListContainer, tcFrag);

			tcFrag.ClickAddTranslation += OnErrorShowingEvent(Frag_ClickAddTranslation);
			tcFrag.ClickSelectTranslation += OnErrorShowingEvent<TranslationSelectedEventArgs>(Frag_ClickSelectTranslation);
			tcFrag.ClickViewTranslation += OnErrorShowingEvent<TranslationSelectedEventArgs>(Frag_ClickViewTranslation);
			tcFrag.ClickDeleteTranslation += OnErrorShowingEvent<TranslationSelectedEventArgs>(Frag_ClickDeleteTranslation);

			transaction.Commit();
		}

		private void Frag_ClickAddTranslation(object sender, EventArgs e)
		{
			var alert = new global::Android.Support.V7.App.AlertDialog.Builder(this);
			alert.SetTitle(Resource.String.addTransTitle);

			var txtInput = new EditText(this);
			// The text field is set up for typing a URI, which AddTranslationAsync turns into a
			// Uri.
			txtInput.InputType = global::Android.Text.InputTypes.ClassText | global::Android.Text.InputTypes.TextVariationUri;
			alert.SetView(txtInput);

			// The async handler swallows no errors itself; AddTranslationAsync catches them and
			// shows them.
			alert.SetPositiveButton(Resource.String.addAlertPos, async (senderAlert, args) => {
				await AddTranslationAsync(txtInput.Text);
			});

			alert.SetNegativeButton(Resource.String.addAlertNeg, (senderAlert, args) => {});

			alert.Show();
		}

		private void Frag_ClickSelectTranslation(object sender, TranslationSelectedEventArgs e)
		{
			ReaderManager.AppManager.SelectedTranslation = translations.ElementAt(e.TranslationIndex);
			Finish();
		}

		private void Frag_ClickViewTranslation(object sender, TranslationSelectedEventArgs e)
		{
			var intent = new Intent(this, typeof(ViewTranslationActivity));
			intent.PutExtra("id", translations.ElementAt(e.TranslationIndex).Id);
			StartActivity(intent);
		}

		private void Frag_ClickDeleteTranslation(object sender, TranslationSelectedEventArgs e)
		{
			ShowDeleteConfirm(Resource.String.delTransTitle, Resource.String.delTransMsg, Resource.String.delete, (senderAlert, args) => {
				// The count is read fresh, so removing the last remaining translation is refused
				// with an error.
				if (ReaderManager.AppManager.GetTranslations().Count == 1)
				{
					throw new InvalidOperationException(GetString(Resource.String.delOnlyTranslation));
				}
				ReaderManager.AppManager.RemoveTranslation(translations.ElementAt(e.TranslationIndex));
				Toast.MakeText(this, Resource.String.delTransSuccessMsg, ToastLength.Short).Show();
				// Recreate reloads the list so the removed entry and the index mapping are both
				// current.
				Recreate();
			}, Resource.String.cancel, (senderAlert, args) => { });
		}

		private async Task AddTranslationAsync(string osisUrl)
		{
			try
			{
				// The notification is posted before the download starts, so an invalid address
				// still shows it as failed through the catch. A failed add before this one left
				// its text, icon and end on the builder, so they are set back first.
				notifBuilder.SetContentText(null).SetSmallIcon(Resource.Drawable.Download).SetOngoing(true);
				notifMgr.Notify(NotifId, notifBuilder.Build());

				await ReaderManager.AppManager.AddTranslationAsync(new Uri(osisUrl), (progress, message) =>
				{
					// Progress is shown against a maximum of 100, and each update posts the
					// notification again under the same id.
					notifBuilder.SetContentText(message).SetProgress(100, progress, false);
					notifMgr.Notify(NotifId, notifBuilder.Build());
				});

				// A progress of zero removes the bar, and ending the ongoing state lets the user
				// dismiss the notice.
				notifBuilder.SetContentText(GetString(Resource.String.notifTextFinish)).SetProgress(0, 0, false).SetOngoing(false);
				notifMgr.Notify(NotifId, notifBuilder.Build());

				Recreate();
			}
			catch (Exception ex)
			{
				// The error icon and text replace the download state; the next add resets them.
				notifBuilder.SetContentText(GetString(Resource.String.notifTextError)).SetSmallIcon(Resource.Drawable.Error).SetProgress(0, 0, false).SetOngoing(false);
				notifMgr.Notify(NotifId, notifBuilder.Build());
				ShowError(ex, false);
			}
		}
	}
}
