using Xunit;
using Cocos2D;
namespace Zenvodor.Tests {
public class StartProbe {
 [Fact] public void Xq2() {
  GameDriver.NewDataDir();
  var a = new Zenvodor.XQuest2Lite.MonoDroid.MainActivity(); a.PerformCreate(null);
  GameDriver.Start(a.Game);
  var s = GameDriver.WaitForScene<Zenvodor.XQuest2Base.Scenes.Main.MainScene>();
  Assert.NotNull(s);
  a.Game.Dispose();
 }
 [Fact] public void Rogue() {
  GameDriver.NewDataDir();
  var a = new Zenvodor.XQuestRogueLite.MonoDroid.MainActivity(); a.PerformCreate(null);
  GameDriver.Start(a.Game);
  GameDriver.Until(() => CCDirector.SharedDirector.RunningScene?.GetType().Name == "MainScene"); Assert.Equal("MainScene", CCDirector.SharedDirector.RunningScene?.GetType().Name);
  a.Game.Dispose();
 }
}}
