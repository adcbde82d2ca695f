/*
 * Carries a passage fragment's id, which the container uses as a list index.
 */
using System;

namespace SylaVo.Application.Android
{
	public class PassageRemovedEventArgs : EventArgs
	{
		public PassageRemovedEventArgs(int passageId)
		{
			PassageId = passageId;
		}

		public int PassageId { get; }
	}
}
