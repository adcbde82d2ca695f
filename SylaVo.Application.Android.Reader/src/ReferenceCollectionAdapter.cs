using System.Collections.Generic;
using Android.Widget;
using Android.Views;
using Android.App;
using SylaVo.BusinessLogic.BusinessObjects;
using System.Collections.ObjectModel;
using System.Linq;
using System;

namespace SylaVo.Application.Android.Reader
{
    /// <summary>
    /// An adapter for reference collections of type <see cref="IReadOnlyCollection{Reference}"/>.
    /// </summary>
    internal class ReferenceCollectionAdapter : BaseAdapter<Tuple<Reference, string, string>>
    {
        /// <summary>
        /// The <see cref="ReferenceCollectionAdapter"/>' s parent activity.
        /// </summary>
        private readonly Activity context;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceCollectionAdapter"/> class.
        /// </summary>
        /// <param name="newContext">New context.</param>
        /// <param name="newData">New data.</param>
        public ReferenceCollectionAdapter(Activity newContext, IList<Tuple<Reference, string, string>> newData)
        {
            context = newContext;
            // The read-only wrapper holds the caller's list without copying it, so later changes
            // to that list show through the adapter.
            ReferenceCollection = new ReadOnlyCollection<Tuple<Reference, string, string>>(newData);
        }

        /// <summary>
        /// Gets or sets the reference collection.
        /// </summary>
        /// <value>The reference collection.</value>
        public IReadOnlyCollection<Tuple<Reference, string, string>> ReferenceCollection { get; set; }

        /// <summary>
        /// Gets the number of items in the adapter.
        /// </summary>
        public override int Count => ReferenceCollection.Count;

        /// <summary>
        /// Gets the <see cref="ReferenceCollectionAdapter"/> at the specified index.
        /// </summary>
        /// <param name="index">Index.</param>
        public override Tuple<Reference, string, string> this[int index] => ReferenceCollection.ElementAt(index);

        /// <summary>
        /// Get a <see cref="View" /> that displays the data at {position} in the adapter.
        /// </summary>
        /// <returns>The view.</returns>
        /// <param name="position">Position.</param>
        /// <param name="convertView">Convert view.</param>
        /// <param name="parent">Parent view.</param>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // ElementAt on this read-only collection can index directly when the wrapped list
            // supports it.
            Tuple<Reference, string, string> searchResult = ReferenceCollection.ElementAt(position);
            View view = convertView;
            // A recycled row is reused as is; both text fields are always overwritten, so no text
            // from an earlier item remains.
            if (view == null)
            {
                // Inflating with a null parent means layout parameters from the root of the row
                // layout are not applied.
                view = context.LayoutInflater.Inflate(Resource.Layout.ItemSearchResult, null);
            }

            TextView txtTitle = view.FindViewById<TextView>(Resource.Id.searchresult_title);
            txtTitle.Text = searchResult.Item2;
            TextView txtContext = view.FindViewById<TextView>(Resource.Id.searchresult_context);
            txtContext.Text = searchResult.Item3;
            return view;
        }

        /// <summary>
        /// Get the ID for the item at the specified position.
        /// </summary>
        /// <returns>The item identifier.</returns>
        /// <param name="position">Position.</param>
        public override long GetItemId(int position) => position;
    }
}
