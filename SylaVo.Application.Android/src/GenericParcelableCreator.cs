/*
 * Serves as an Android parcelable creator for a Java object type T. Rebuilding an object from a
 * parcel is handed to the function given to the constructor, and NewArray only allocates an empty
 * T array of the requested size.
 */
using Android.OS;
using System;

namespace SylaVo.Application.Android
{
	public sealed class GenericParcelableCreator<T> : Java.Lang.Object, IParcelableCreator where T : Java.Lang.Object,
		new()
	{
		#region Fields

		private readonly Func<Parcel, T> createFunc;

		#endregion

		#region Constructors

		public GenericParcelableCreator(Func<Parcel, T> createFromParcelFunc)
		{
			createFunc = createFromParcelFunc;
		}

		#endregion


		#region Methods

		public Java.Lang.Object CreateFromParcel(Parcel source)
		{
			return createFunc(source);
		}

		public Java.Lang.Object[] NewArray(int size)
		{
			return new T[size];
		}

		#endregion
	}
}
