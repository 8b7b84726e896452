// Tutorial steps run from the game's start: the tutorial manager loads a state machine per unfinished step and runs
// the latest; its actions highlight an element, block all input but a tap on it, and restrict a feature until done.
using System.Collections.Generic;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.GameSession;
using Zenlevel.HOG.Inventory.Items;
using Zenlevel.HOG.Messaging;
using Zenlevel.HOG.Model;
using Zenlevel.HOG.Profile;
using Zenlevel.HOG.RestrictionSystem;
using Zenlevel.HOG.Transactions;
using Zenlevel.HOG.TutorialSystem;
using Zenlevel.HOG.UI;
using Zenlevel.HOG.UI.Tutorial;

/// <summary>
/// Runs tutorial steps from state machines that Fsms puts in the asset bundle and Steps registers
/// as tutorial items. TutorialManager starts the first unfinished step and moves to the next one
/// when a step finishes. The close step waits for QuestDialog, restricts the shop, highlights and
/// blocks everything but CloseButton, then undoes all of it and finishes when the dialog closes.
/// The next step pays 5 coins into the Notifications inventory and moves on when it sees them. The
/// second test covers a step skipped as outdated and the rule that FinishTutorial only acts on a
/// running step unless forced.
/// </summary>
public class TutorialTests
{
    const int CloseStep = 200, NextStep = 201, Coins = Game.Coins;
    /// <summary>
    /// A and T prefix the action type names the state machine JSON refers to in its $type entries.
    /// </summary>
    const string A = "Zenlevel.HOG.StateMachine.Actions.", T = A + "Tutorial.";

    /// <summary>The two steps' state machines as the editor would save them (prefab name = the tutorial's FSM name).</summary>
    static readonly string Fsms = $$"""
    { "assets": {
      "tutorial_close": { "type": "UnityEngine.GameObject", "components": [
        { "type": "PlayMakerFSM", "fields": { "fsm": { "StartState": "WaitDialog", "States": [
          { "Name": "WaitDialog", "Actions": [
            { "$type": "{{T}}CheckCurrentDialogAction", "ScreenId": "QuestDialog", "IsEqual": { "Name": "OPEN" }, "EveryFrame": { "Value": true } } ],
            "Transitions": [ { "FsmEvent": { "Name": "OPEN" }, "ToState": "Show" } ] },
          { "Name": "Show", "Actions": [
            { "$type": "{{A}}FeatureRestrictionAction", "Feature": "Shop", "IsRestricted": { "Value": true } },
            { "$type": "{{T}}RegisterToUISignalsAction", "OnDialogClose": { "Name": "CLOSED" } },
            { "$type": "{{T}}HighlightTutorialAction", "ElementId": { "Value": "CloseButton" }, "Fudge": { "Value": 1 } },
            { "$type": "{{T}}BlockerTutorialAction", "ElementId": { "Value": "CloseButton" }, "IsOn": { "Value": true } } ],
            "Transitions": [ { "FsmEvent": { "Name": "CLOSED" }, "ToState": "Done" } ] },
          { "Name": "Done", "Actions": [
            { "$type": "{{T}}BlockerTutorialAction", "IsOn": { "Value": false } },
            { "$type": "{{T}}DisableHighlightTutorialAction" },
            { "$type": "{{A}}FeatureRestrictionAction", "Feature": "Shop", "IsRestricted": { "Value": false } },
            { "$type": "{{T}}FinishTutorialAction" } ] } ] } } },
        { "type": "Zenlevel.HOG.StateMachine.TutorialStateMachineComponent", "fields": { "tutorialId": {{CloseStep}} } } ] },
      "tutorial_next": { "type": "UnityEngine.GameObject", "components": [
        { "type": "PlayMakerFSM", "fields": { "fsm": { "StartState": "Reward", "States": [
          { "Name": "Reward", "Actions": [
            { "$type": "{{T}}MakeTransactionAction", "Item": {{Coins}}, "Quantity": 5, "TransactionType": "Add", "Inventory": "Notifications" } ],
            "Transitions": [ { "FsmEvent": { "Name": "FINISHED" }, "ToState": "Check" } ] },
          { "Name": "Check", "Actions": [
            { "$type": "{{T}}WaitForSessionEndAction", "OnSuccess": { "Name": "WON" } },
            { "$type": "{{T}}CheckItemAction", "Item": {{Coins}}, "Quantity": 5, "Inventory": "Notifications", "IsEqual": { "Name": "PAID" } } ],
            "Transitions": [ { "FsmEvent": { "Name": "PAID" }, "ToState": "Paid" } ] },
          { "Name": "Paid", "Transitions": [ { "FsmEvent": { "Name": "WON" }, "ToState": "Reward" } ] } ] } } },
        { "type": "Zenlevel.HOG.StateMachine.TutorialStateMachineComponent", "fields": { "tutorialId": {{NextStep}} } } ] } } }
    """;

    [Fact]
    public void StepHighlightsWaitsForTheTapFinishesAndStartsTheNext()
    {
        // Neither step is outdated, so the close step, listed first, becomes current.
        Game.Boot(bundle: Fsms, configs: configs => Steps(configs, false));
        Assert.Equal(CloseStep, TutorialManager.Instance.CurrentTutorialId);
        var changes = new List<(RestrictableFeature, bool)>();
        Signals.Get<RestrictionChangedSignal>().AddListener((feature, restricted) => changes.Add((feature, restricted)));
        // The overlay panel is shown so the highlight can draw its spotlight through UIManager's
        // post processor.
        ScreenKit.Screen<TutorialOverlayPanelController>("TutorialOverlayPanel");
        UIManager.Instance.ShowPanel("TutorialOverlayPanel");
        int shopTaps = 0;
        var close = Dialog(() => shopTaps++);

        UIManager.Instance.OpenDialog("QuestDialog");
        // Opening QuestDialog lets CheckCurrentDialogAction fire OPEN; three frames let the Show
        // state run its actions.
        EngineLoop.Run(() => false, maxFrames: 3);
        Assert.True(RestrictionManager.Instance.IsFeatureRestricted(RestrictableFeature.Shop));
        // The spotlight centre at (0.5, 0.5) matches the close button, which is anchored at the
        // dialog's middle.
        var spotlight = (Vector4)UIManager.Instance.UIPostProcessor.Get<Material>("material").GetColor("_SpotlightProps0");
        Assert.Equal(new Vector2(0.5f, 0.5f), new Vector2(spotlight.x, spotlight.y));
        Assert.True(spotlight.z > 0 && spotlight.w > 0);

        // The tap at x = 940 hits the shop button, 300 to the right of the close button tapped at
        // 640. The blocker swallows it, so the shop counter and the step stay unchanged.
        Game.Tap(new Vector2(940, 360));
        Assert.Equal(0, shopTaps);
        Assert.Equal(CloseStep, TutorialManager.Instance.CurrentTutorialId);

        // The tap on the close button passes the blocker and closes the dialog. The CLOSED event
        // leads to Done, which lifts the restriction and finishes the step.
        Game.Tap(new Vector2(640, 360));
        Assert.False(close.IsVisible);
        Assert.False(RestrictionManager.Instance.IsFeatureRestricted(RestrictableFeature.Shop));
        // Exactly two changes arrive in order: restricted on Show and released on Done.
        Assert.Equal(new[] { (RestrictableFeature.Shop, true), (RestrictableFeature.Shop, false) }, changes);
        Assert.True(TutorialManager.Instance.IsTutorialFinished(CloseStep));
        Assert.Equal(NextStep, TutorialManager.Instance.CurrentTutorialId);
        var next = GameObject.Find("tutorial_next").GetComponent<PlayMakerFSM>();
        // Reward pays 5 coins and fires FINISHED. Check then finds 5 and fires PAID, which reaches
        // Paid within 10 frames.
        Assert.True(EngineLoop.Run(() => next.Fsm.ActiveStateName == "Paid", maxFrames: 10));
        // A session that ends once the step has left its waiting state does not move it.
        GameSessionController.Instance.Set("<GameSessionInfo>k__BackingField", new GameSessionInfo(new GameSessionVO(Game.Location1, "Location1")) { ScoreBreakdownVO = new ScoreBreakdownVO() });
        // WON is raised only by WaitForSessionEndAction in Check. Paid has a WON transition but no
        // action to fire it, so the step stays.
        Signals.Get<GameSessionEndedSignal>().Dispatch(true);
        Assert.Equal("Paid", next.Fsm.ActiveStateName);
        // Exactly 5 coins, not 10, shows that Reward did not run a second time.
        Assert.Equal(5, ModelManager.Instance.Player.GetItemValue(Coins, PlayerInventoryType.Notifications));
        Assert.True(TutorialManager.Instance.IsTutorialAtState(NextStep, TutorialState.Started));
        // The finished step's state machine object is gone.
        Assert.Null(GameObject.Find("tutorial_close"));
    }

    [Fact]
    public void OutdatedStepIsSkippedAndAStepFinishesOnlyWhileRunningOrForced()
    {
        Game.Boot(bundle: Fsms, configs: configs => Steps(configs, outdated: true));
        var manager = TutorialManager.Instance;
        // The outdated close step counts as finished without its state machine object ever being
        // made.
        Assert.True(manager.IsTutorialFinished(CloseStep));
        Assert.Null(GameObject.Find("tutorial_close"));
        Assert.Equal(NextStep, manager.CurrentTutorialId);

        // NextStep is current but not running, so this call leaves it unfinished.
        manager.FinishTutorial(NextStep);
        Assert.False(manager.IsTutorialRunning);
        ModelManager.Instance.Player.TryGetItem(NextStep, out Tutorial next);
        // The step's Started transaction moves it to Started. An unforced finish still changes
        // nothing, while a forced finish completes it.
        TransactionManager.Instance.AttemptTransaction(next.GetTransaction(TutorialState.Started));
        manager.FinishTutorial(NextStep);
        Assert.True(manager.IsTutorialAtState(NextStep, TutorialState.Started));
        manager.FinishTutorial(NextStep, true);
        Assert.True(manager.IsTutorialFinished(NextStep));
    }

    /// <summary>The two tutorial items and their steps in the game's data; an outdated first step belongs to the first
    /// chapter's start, which the player has reached.</summary>
    static void Steps(JsonNode configs, bool outdated)
    {
        // Each step gets a Tutorial asset named "tutorial" plus its id. Its itemName and
        // tutorialFSM match the prefab names in Fsms.
        var assets = configs["assets"];
        var steps = new JsonArray();
        foreach (var (id, fsm) in new[] { (CloseStep, "tutorial_close"), (NextStep, "tutorial_next") })
        {
            assets["tutorial" + id] = JsonNode.Parse($$"""{ "type": "Zenlevel.HOG.Inventory.Items.Tutorial", "fields": { "id": {{id}}, "itemName": "{{fsm}}", "type": "Tutorial", "tutorialFSM": "{{fsm}}" } }""");
            // Only the close step is made outdated, set to the first chapter's start at beat 0.
            if (outdated && id == CloseStep) (assets["tutorial" + id]["fields"]["outdateChapter"], assets["tutorial" + id]["fields"]["outdateBeat"]) = (Game.Chapter1, 0);
            // The asset is referenced from the Node asset numbered by id modulo
            // ItemDatabase.NODES_COUNT.
            assets["Node" + id % ItemDatabase.NODES_COUNT]["fields"]["items"].AsArray().Add(new JsonObject { ["$ref"] = "tutorial" + id });
            steps.Add(new JsonObject { ["tutorialItemId"] = id });
        }
        // Step order follows the loop, so CloseStep comes before NextStep.
        assets["TutorialConfig"]["fields"]["tutorialSteps"] = new JsonObject { ["items"] = steps };
    }

    /// <summary>A dialog with a close button (registered for tutorials) in the middle and a shop button to its right.</summary>
    static ADialogScreenController Dialog(UnityEngine.Events.UnityAction onShop)
    {
        var go = ScreenKit.UI<Canvas>("QuestDialog").gameObject;
        // The GraphicRaycaster lets simulated taps hit the dialog's buttons.
        go.AddComponent<GraphicRaycaster>();
        var dialog = go.AddComponent<ADialogScreenController>().Set("properties", new DialogProperties());
        Button(go, "CloseButton", 0).onClick.AddListener(dialog.Close);
        // Registering CloseButton on start lets the highlight and blocker actions find it by its
        // ElementId.
        GameObject.Find("CloseButton").AddComponent<UIRegistryComponent>().Set("registerOnStart", true);
        Button(go, "ShopButton", 300).onClick.AddListener(onShop);
        // The screen is registered under QuestDialog, the id that OpenDialog and
        // CheckCurrentDialogAction use.
        UIManager.Instance.RegisterScreen(go.name, dialog, go.transform);
        return dialog;
    }

    static Button Button(GameObject parent, string name, float x)
    {
        // Each button is a 100 by 100 square offset by x from the parent's centre; its Image gives
        // taps a raycast target.
        var rt = ScreenKit.UI<RectTransform>(name, parent.transform);
        rt.sizeDelta = new Vector2(100, 100);
        rt.anchoredPosition = new Vector2(x, 0);
        rt.gameObject.AddComponent<Image>();
        return rt.gameObject.AddComponent<Button>();
    }
}
