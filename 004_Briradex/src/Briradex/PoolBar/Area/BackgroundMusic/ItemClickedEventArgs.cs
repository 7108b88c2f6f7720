/*
 * Carries the background-music list item that was clicked, so event handlers can read it through
 * MusicItemClicked.
 */
using System;
using BgmListItem = Sony.Pelvovan.MusicProvider.DataClasses.BgmListItem;

namespace Briradex.PoolBar.Area.BackgroundMusic
{
    //驱动事件的传递
	public class ItemClickedEventArgs : EventArgs
	{
		private BgmListItem musicItemClicked;

		public ItemClickedEventArgs(BgmListItem musicItemClicked)
		{
			this.musicItemClicked = musicItemClicked;
		}

		public BgmListItem MusicItemClicked
		{
			get { return musicItemClicked; }
		}
	}
}
