// What Android does with the app, and no more: it creates the activity and calls its creation (OnCreate);
// then the game runs (MonoGame's Game.Run(), which on a desktop returns when the window closes).
// Android pauses the activity when the app leaves the screen and resumes it when it comes back: here the window's
// deactivation and activation, and its closing.
using Zenvodor.XQuestRogueLite.MonoDroid;

MainActivity activity = new MainActivity();
activity.PerformCreate(null);
activity.Game.Deactivated += (sender, args) => activity.PerformPause();
activity.Game.Activated += (sender, args) => activity.PerformResume();
activity.Game.Run();
activity.PerformPause();
