using Cocos2D;

#if NETFX_CORE
using Windows.UI.Popups;
using Windows.UI;
using Windows.Storage;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Graphics.Imaging;
using Windows.Media.Capture;
using Windows.System.Display;
using Windows.UI.Xaml.Media.Imaging;
#elif WINDOWSPHONE
using System.IO.IsolatedStorage;
using System.Windows;
#endif

namespace Zenvodor.XQuest2Base.Engine.Achievements
{
	public class AchievementTrophyItem
	{
		public bool IsSpecial = false;
		public string ImageName = null;
	}
}
