/*
 * Closes the hosting activity and removes its task when a dialog is dismissed, but only for a
 * listener built as fatal; a non-fatal dismissal does nothing.
 */
using Android.App;
using Android.Content;

namespace SylaVo.Application.Android
{
	public class ErrorDialogListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
	{
		private readonly Activity context;
		private readonly bool isFatal;

		public ErrorDialogListener(Activity context, bool isFatal)
		{
			this.context = context;
			this.isFatal = isFatal;
		}

		#region IDialogInterfaceOnDismissListener implementations

		public void OnDismiss(IDialogInterface dialog)
		{
			if (isFatal)
			{
				context.FinishAndRemoveTask();
			}
		}

		#endregion
	}
}
