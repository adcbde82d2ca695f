/*
 * Event data holding only an integer translation index, set once at construction.
 */
using System;

namespace SylaVo.Application.Android
{
	public class TranslationSelectedEventArgs : EventArgs
	{
		public TranslationSelectedEventArgs(int translationIndex)
		{
			TranslationIndex = translationIndex;
		}

		public int TranslationIndex { get; }
	}
}
