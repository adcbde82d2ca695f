/*
 * Base fragment whose sealed view creation and resume run the subclass hooks inside try/catch, so
 * any exception goes to a hosting MiroviaAppActivity as a fatal error instead of escaping the
 * lifecycle call.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;

namespace SylaVo.Application.Android
{
	public abstract class MiroviaAppFragment : Fragment
	{
		#region Methods

		protected abstract View OnErrorShowingCreateView(LayoutInflater inflater, ViewGroup container,
			Bundle savedInstanceState);

		public sealed override View OnCreateView(LayoutInflater inflater, ViewGroup container,
			Bundle savedInstanceState)
		{
			// Stays null when the hook throws, so a failed fragment has no view.
			View view = null;
			try
			{
				view = OnErrorShowingCreateView(inflater, container, savedInstanceState);
			}
			catch (System.Exception e)
			{
				// Errors are shown only when hosted by a MiroviaAppActivity; otherwise they are
				// swallowed.
				if (Context is MiroviaAppActivity activity)
				{
					activity.ShowError(e, true);
				}
			}
			return view;
		}

		protected abstract void OnErrorShowingResume();

		public sealed override void OnResume()
		{
			// The base resume runs before the hook and outside the try, so its own exceptions are
			// not caught here.
			base.OnResume();
			try
			{
				OnErrorShowingResume();
			}
			catch (System.Exception e)
			{
				if (Context is MiroviaAppActivity activity)
				{
					activity.ShowError(e, true);
				}
			}
		}

		#endregion
	}
}
