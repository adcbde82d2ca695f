/*
 * Gives the app's activities a shared error path. The sealed lifecycle overrides run subclass
 * hooks inside try/catch, and every exception they catch ends in ShowError, which shows an alert
 * dialog. The same happens for exceptions from event handlers wrapped with OnErrorShowingEvent.
 * Subclasses implement OnErrorShowingCreate, and may override the resume and activity-result
 * hooks, instead of overriding the Android methods. Static Initialize opens the database first and
 * then builds the repository on it, so it must run before the repository is used.
 */
using System;
using Android.App;

using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Widget;
using SylaVo.BusinessLogic.BLL;
using SylaVo.DataAccess.Models.Entities;

using SylaVo.DataAccess;
using SylaVo.Data.SqlContentProvider;

using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace SylaVo.Application.Android
{
	public abstract class MiroviaAppActivity : AppCompatActivity
	{
		/// <summary>
		/// Set by ShowError(string) to the fatality of the dialog it is about to show. Once true,
		/// this instance shows no further error dialogs, so a fatal dialog is never covered by
		/// follow-up errors.
		/// </summary>
		bool isHandlingFatalError;
		
		/// <summary>
		/// Sealed so that subclasses cannot skip the try/catch. base.OnCreate runs outside the try,
		/// and any exception from the hook is shown as a non-fatal error.
		/// </summary>
		protected override sealed void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			try { OnErrorShowingCreate(savedInstanceState); }
			catch (Exception exception) { ShowError(exception, false); }
		}
		
		protected override sealed void OnResume()
		{
			base.OnResume();
			try { OnErrorShowingResume(); }
			catch (Exception exception) { ShowError(exception, false); }
		}
		
		protected override sealed void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, global::Android.Content.Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			try { OnErrorShowingActivityResult(requestCode, resultCode, data); }
			catch (Exception exception) { ShowError(exception, false); }
		}
		
		protected abstract void OnErrorShowingCreate(Bundle savedInstanceState);
		
		protected virtual void OnErrorShowingResume() { }
		
		protected virtual void OnErrorShowingActivityResult(int requestCode, [GeneratedEnum] Result resultCode, global::Android.Content.Intent data) { }
		
		/// <summary>
		/// Kills the target package's background processes, records the selected passages against
		/// that app, then starts the app in a new task. If the package has no launch intent, the
		/// app entry is removed. If a later step throws after the entry was found, removal is
		/// attempted with its own failure ignored, and the original exception is shown.
		/// </summary>
		protected void LaunchOtherApp(string appName, MiroviaAppManager appManager)
		{
			AppEntity app = null;
			try
			{
				app = appManager.GetApp(appName);
				
				// Close the other app if it's already open
				var activityManager = GetSystemService(ActivityService) as ActivityManager;
				activityManager.KillBackgroundProcesses(app.Package);
				
				// Recorded before the launch intent is looked up, so the pick is stored even when
				// the app turns out not to be launchable.
				appManager.AddPassagePick(appManager.SelectedPassages, app);
				var intent = PackageManager.GetLaunchIntentForPackage(app.Package);
				if (intent != null)
				{
					intent.AddFlags(ActivityFlags.NewTask);
					StartActivity(intent);
				}
				else appManager.RemoveApp(app);
			}
			catch (Exception exception)
			{
				if (app != null)
				{
					try { appManager.RemoveApp(app); }
					catch (Exception) {}
				}
				ShowError(exception);
			}
		}
		
		/// <summary>
		/// Shows either the reader-missing or the reader-outdated prompt. OK opens reader_url in a
		/// viewer, and both buttons finish the whole task, so this activity does not carry on
		/// without a reader.
		/// </summary>
		protected void PromptForReader(bool needsUpdated = false)
		{
			var builder = new AlertDialog.Builder(this);
			builder.SetTitle(Resource.String.error_title);
			builder.SetIcon(global::Android.Resource.Drawable.IcDialogAlert);
			builder.SetMessage(needsUpdated ? Resource.String.prompt_for_updated_reader : Resource.String.prompt_for_reader);
			builder.SetPositiveButton(global::Android.Resource.String.Ok, (sender, args) =>
			{
				var uri = global::Android.Net.Uri.Parse(GetString(Resource.String.reader_url));
				var intent = new global::Android.Content.Intent(global::Android.Content.Intent.ActionView, uri);
				StartActivity(intent);
				FinishAndRemoveTask();
			});
			builder.SetNegativeButton(global::Android.Resource.String.Cancel, (sender, args) =>
			{
				FinishAndRemoveTask();
			});
			builder.SetOnDismissListener(new ErrorDialogListener(this, true));
			builder.Create().Show();
		}
		
		/// <summary>
		/// Both button handlers are wrapped, so an exception in either one appears as a non-fatal
		/// error dialog instead of propagating.
		/// </summary>
		protected void ShowDeleteConfirm(int titleId, int messageId, int deleteId, EventHandler<DialogClickEventArgs> deleteHandler, int cancelId, EventHandler<DialogClickEventArgs> cancelHandler)
		{
			var builder = new AlertDialog.Builder(this);
			builder.SetTitle(titleId);
			builder.SetIcon(global::Android.Resource.Drawable.IcDelete);
			builder.SetMessage(messageId);
			builder.SetPositiveButton(deleteId, OnErrorShowingEvent(deleteHandler));
			builder.SetNegativeButton(cancelId, OnErrorShowingEvent(cancelHandler));
			builder.Create().Show();
		}
		
		#region Static
		/// <summary>
		/// The database must be initialized first, because the repository is built from its
		/// AppSystemDb. Any failure here is shown as fatal.
		/// </summary>
		public static void Initialize(MiroviaAppActivity context)
		{
			try
			{
				MiroviaSqlCpDatabase.Initialize(context);
				MiroviaRepository.Initialize(MiroviaSqlCpDatabase.AppSystemDb);
			}
			catch (Exception exception) { context.ShowError(exception, true); }
		}
		
		/// <summary>
		/// Static variants take any Context: only an MiroviaAppActivity can show the dialog, so for
		/// other contexts the exception is rethrown.
		/// </summary>
		public static EventHandler OnErrorShowingEvent(global::Android.Content.Context context, EventHandler<EventArgs> eventHandler)
		{
			return (sender, e) => {
				try { eventHandler(sender, e); }
				catch (Exception exception)
				{
					if (context is MiroviaAppActivity miroviaActivity) miroviaActivity.ShowError(exception);
					else throw;
				}
			};
		}
		
		public static EventHandler<T> OnErrorShowingEvent<T>(global::Android.Content.Context context, EventHandler<T> eventHandler) where T : EventArgs
		{
			return (sender, e) => {
				try { eventHandler(sender, e); }
				catch (Exception exception)
				{
					if (context is MiroviaAppActivity miroviaActivity) miroviaActivity.ShowError(exception);
					else throw;
				}
			};
		}
		
		/// <summary>
		/// The instance variants always show the error on this activity. The static ones instead
		/// rethrow when their context is not a MiroviaAppActivity.
		/// </summary>
		public EventHandler OnErrorShowingEvent(EventHandler<EventArgs> eventHandler)
		{
			return (sender, e) => {
				try { eventHandler(sender, e); }
				catch (Exception exception)
				{
					ShowError(exception);
				}
			};
		}
		
		public EventHandler<T> OnErrorShowingEvent<T>(EventHandler<T> eventHandler) where T : EventArgs
		{
			
			return (sender, e) => {
				try { eventHandler(sender, e); }
				catch (Exception exception)
				{
					ShowError(exception);
				}
			};
		}
		
		/// <summary>
		/// Builds a readable message when the exception has none. A Java exception subclass
		/// contributes its JNI peer type name, and any other type besides plain Exception
		/// contributes its CLR type name. For example, a subclass named PickFailedException with an
		/// empty message yields the error_message template filled with "PickFailedException". Plain
		/// Exception and Java.Lang.Exception leave the message empty, and the string overload then
		/// falls back to its empty_* text.
		/// </summary>
		public void ShowError(Exception exception, bool isFatal = false)
		{
			var message = exception.Message;
			if (string.IsNullOrEmpty(message))
			{
				string exceptionName = string.Empty;
				if (exception is Java.Lang.Exception && exception.GetType() != typeof(Java.Lang.Exception))
					exceptionName = (exception as Java.Lang.Exception)?.JniPeerMembers?.JniPeerTypeName;
				else if (exception.GetType() != typeof(Exception))
					exceptionName = exception.GetType().Name;
				if (!string.IsNullOrEmpty(exceptionName))
					message = string.Format(GetString(isFatal ? Resource.String.fatal_error_message : Resource.String.error_message), exceptionName);
			}
			ShowError(message, isFatal);
		}

		public void ShowError(string message, bool isFatal = false)
		{
			if (!isHandlingFatalError)
			{
				var listener = new ErrorDialogListener(this, isFatal);
				
				isHandlingFatalError = isFatal;
				var builder = new AlertDialog.Builder(this);
				builder.SetTitle(isFatal ? Resource.String.fatal_error_title : Resource.String.error_title);
				builder.SetIcon(global::Android.Resource.Drawable.IcDialogAlert);
				// An empty or null message is replaced by the generic fatal or non-fatal text, so
				// the dialog never shows a blank body.
				builder.SetMessage(!string.IsNullOrEmpty(message) ? message : GetString(isFatal ? Resource.String.empty_fatal_error_message : Resource.String.empty_error_message));
				builder.SetPositiveButton(Resource.String.ok, (sender, e) => { });
				builder.SetOnDismissListener(listener);
				builder.Create().Show();
			}
		}
		#endregion
	}
}
