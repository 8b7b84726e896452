// The debug tools in a game started from the host's Init scene: the cheat menu (a development build only) and the
// socket inspector answering on its port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zenlevel.HOG.CheatMenu;
using Zenlevel.HOG.Model;
using Source.Zenlevel.HOG.UI.Metagame.Settings;
using Object = UnityEngine.Object;

/// <summary>
/// Checks the debug tools a booted game carries. The cheat menu built by Menu opens on a
/// three-finger touch only while Debug.TestDevelopmentBuild is set, and its rows change the profile
/// or open the old settings dialog. ConsoleLogger shows its content on the first error and keeps at
/// most maxEntries entries, moving older ones to legacyLogs. GameObjectSocketInspector listens on
/// loopback and answers each comma-separated query line with a JSON value or a not-found sentence.
/// Tests advance the engine with EngineLoop.Frame so that start-time wiring, such as parenting
/// under DebugCanvas, has happened before they assert.
/// </summary>
public class CheatTests
{
    /// <summary>The cheat menu as a module of the Init scene would be: its view prefab a scroll view.</summary>
    static CheatMenu Menu()
    {
        var view = ScreenKit.UI<ScrollRect>("CheatView");
        // The view starts inactive, so the later activeSelf check on cheatUI passes only if the
        // gesture showed the menu.
        view.gameObject.SetActive(false);
        view.content = ScreenKit.UI<RectTransform>("Content", view);
        // Set writes the viewPrefab field before Initialize runs, so Initialize already sees the
        // prefab.
        var menu = new GameObject("CheatMenu").AddComponent<CheatMenu>().Set("viewPrefab", view.gameObject);
        menu.Initialize();
        return menu;
    }

    [Fact]
    public void ThreeFingersOpenTheMenuWhoseButtonChangesTheProfile()
    {
        Game.Boot();
        // The flag is raised after Boot and before the menu exists; ReleaseBuildHasNoCheatMenu
        // leaves it unset and gets no menu.
        Debug.TestDevelopmentBuild = true;
        var menu = Menu();
        // Item 7's value is read before any touch, so the check below isolates the row's effect:
        // exactly 100 more.
        long logins = Game.Value(7);

        // Fingers 0, 1 and 2 go down at x = 100, 150 and 200, all held together; two frames then
        // pass before the menu is checked.
        for (int finger = 0; finger < 3; finger++) InputSimulation.TouchDown(finger, new Vector2(100 + 50 * finger, 100));
        EngineLoop.Frame(1f / 60f);
        EngineLoop.Frame(1f / 60f);
        var ui = menu.Get<GameObject>("cheatUI");
        Assert.True(ui.activeSelf);
        Assert.Same(DebugCanvas.Instance.GameObject.transform, ui.transform.parent);
        var rows = ui.GetComponent<ScrollRect>().content;
        // Rows are found by child name under the scroll view's content.
        EventSystem.SendClick(rows.Find("MakeTransactions").gameObject);
        Assert.Equal(logins + 100, Game.Value(7));

        // The old settings dialog, a debug screen, opens from its row and the menu steps aside.
        var old = ScreenKit.Screen<SettingsDialogControllerOld>("SettingsDialogOld");
        // The Open row shows the old settings dialog, fills its guest id field from the profile
        // and hides the menu.
        EventSystem.SendClick(rows.Find("Open").gameObject);
        Assert.True(old.gameObject.activeSelf);
        Assert.Equal(ModelManager.Instance.Player.GuestId, old.Get<InputField>("guestId").text);
        Assert.False(ui.activeSelf);
    }

    [Fact]
    public void ReleaseBuildHasNoCheatMenu()
    {
        Game.Boot();
        var menu = Menu();
        EngineLoop.Frame(1f / 60f);
        // Unity's == reports a destroyed object as null, so this asserts the menu removed itself
        // during the frame.
        Assert.True(menu == null);
        // Get still reads the destroyed component's managed fields, which shows cheatUI was never
        // made.
        Assert.Null(menu.Get<GameObject>("cheatUI"));
    }

    [Fact]
    public void ConsoleOpensOnErrorsAndArchivesTheOldestEntries()
    {
        Debug.TestDevelopmentBuild = true;
        // A DebugCanvas must exist before the first frame, because the console's content is
        // expected to be parented under it.
        new GameObject("DebugCanvas").AddComponent<DebugCanvas>();
        var view = ScreenKit.Build<ConsoleLoggerBinder>();
        // With maxEntries set to 2, the third message pushes the oldest one out.
        var console = ScreenKit.Build<ConsoleLogger>(c => c.Set("viewPrefab", view.gameObject).Set("maxEntries", 2));
        EngineLoop.Frame(1f / 60f);
        var content = console.Get<GameObject>("content");
        Assert.Same(DebugCanvas.Instance.GameObject.transform, content.transform.parent);

        Debug.Log("first");
        Debug.LogWarning("second");
        // A log and a warning leave the console hidden; only the error below shows it.
        Assert.False(content.activeSelf);
        Debug.LogError("third");
        Assert.True(content.activeSelf);
        // The three messages exceed the cap of 2, so "first" is archived. Each archived entry is
        // cut at its first newline and trimmed before being compared.
        Assert.Equal(new[] { "first" }, console.Get<List<string>>("legacyLogs").Select(l => l.Split('\n')[0].Trim()));
        EngineLoop.Frame(1f / 60f);
        // After a frame, two rows are drawn, for "second" and "third".
        Assert.Equal(2, content.GetComponent<ConsoleLoggerBinder>().Container.childCount);
    }

    [Fact]
    public void SocketInspectorAnswersAFieldOfAGameObject()
    {
        Game.Boot();
        new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var inspector = new GameObject("Inspector").AddComponent<GameObjectSocketInspector>();
        new GameObject("Label").AddComponent<Text>().text = "found";
        EngineLoop.Frame(1f / 60f);
        // Only this device may ask.
        Assert.Equal(IPAddress.Loopback, ((IPEndPoint)inspector.Get<TcpListener>("listener").LocalEndpoint).Address);
        // The inspector uses the fixed port 12666, so only one instance can listen at a time.
        using (var client = new TcpClient("127.0.0.1", 12666))
        {
            var reader = new StreamReader(client.GetStream());
            var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
            // A greeting line arrives on connect, before any query.
            Assert.Equal("Connected!", reader.ReadLine());
            // Each query is written as one line. The reply is read with ReadLineAsync and waited
            // for through Game.Wait rather than with a blocking ReadLine.
            Func<string, string> ask = query =>
            {
                writer.WriteLine(query);
                var answer = reader.ReadLineAsync();
                Game.Wait(() => answer.IsCompleted);
                return answer.Result;
            };

            // The query format is object name, component, field; the GameEventTracker on Managers
            // holds 7 in loginCountItemId.
            Assert.Equal("{\"value\":7}", ask("Managers,GameEventTracker,loginCountItemId"));
            Assert.Equal("{\"value\":\"found\"}", ask("Label,Text,text"));
            // A query that names only an object missing from the scene gets a plain sentence
            // instead of JSON.
            Assert.Equal("Game Object Nowhere not found on the scene!", ask("Nowhere"));
        }
        // Destroy completes at the end of a frame, so one more frame is run.
        Object.Destroy(inspector.gameObject);
        EngineLoop.Frame(1f / 60f);
    }
}
