// What Android does with the app, and no more: it creates the activity and calls its creation (OnCreate);
// then the game runs (MonoGame's Game.Run(), which on a desktop returns when the window closes).
using Zenvodor.XQuestRogueLite.MonoDroid;

MainActivity activity = new MainActivity();
activity.PerformCreate(null);
activity.Game.Run();
