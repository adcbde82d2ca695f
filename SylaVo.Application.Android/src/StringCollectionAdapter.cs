/*
 * Feeds a list of strings to an Android list view, one row per string. The given list is wrapped
 * read-only, and each row shows its string in the lblString text view.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SylaVo.Application.Android
{
	internal class StringCollectionAdapter : BaseAdapter<string>
	{
		#region Fields

		private readonly Activity context;

		#endregion

		#region Properties

		public IReadOnlyCollection<string> StringCollection { get; set; }

		public override int Count => StringCollection.Count;

		public override string this[int index] => this.StringCollection.ElementAt(index);

		#endregion

		#region Constructors
		
		public StringCollectionAdapter(Activity newContext, IList<string> newData)
		{
			context = newContext;
			StringCollection = new ReadOnlyCollection<string>(newData);
		}

		#endregion

		#region Methods

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var stringItem = this.StringCollection.ElementAt(position);
			// Reuses a recycled row when Android passes one, otherwise inflates the
			// StringCollectionItem layout.
			var view = convertView ?? context.LayoutInflater.Inflate(
				Resource.Layout.StringCollectionItem, null);
			view.FindViewById<TextView>(Resource.Id.lblString).Text = stringItem;
			return view;
		}

		public override long GetItemId(int position)
		{
			// Ids are just positions, so they change when items shift.
			return position;
		}

		#endregion
	}
}
