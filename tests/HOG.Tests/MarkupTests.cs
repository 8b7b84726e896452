// A marked-up line types out through the game's typewriter: tags leave the text, a speed tag slows the letters from its place on, a wait tag pauses before the next one.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenlevel.HOG.Markup;
using Zenlevel.HOG.UI;

public class MarkupTests
{
    [Fact]
    public void LineTypesOutWithItsSpeedAndWaitTags()
    {
        MarkupTextProcessor.Initialize();
        var line = new GameObject("Line", typeof(RectTransform));
        var text = line.AddComponent<Text>();
        line.AddComponent<TextLetterIDAsUV1>();
        line.AddComponent<TypewriterEffectComponent>();
        var typewriter = line.AddComponent<MarkupTypewriter>();
        var shownAt = new Dictionary<int, float>();
        float finishedAt = -1;
        // Each letter's index is mapped to the game time it appeared, and the finish time is kept,
        // so the gaps between letters can be compared after the run.
        typewriter.OnChar += at => shownAt[at] = Time.time;
        typewriter.OnFinished += () => finishedAt = Time.time;

        // The second argument matches the one-thirtieth-of-a-second gap checked between letters b
        // and c, and the run below steps by that same amount, for at most 300 frames.
        typewriter.Setup("ab<b>c</b><speed=0.2>de<wait=0.5/>f", 1 / 30f).Play();
        Assert.True(EngineLoop.Run(() => finishedAt >= 0, 1 / 30f, 300));

        // Speed and wait tags leave the text while the bold tags stay; the six visible letters are
        // a to f, indices 0 to 5.
        Assert.Equal("ab<b>c</b>def", text.text);
        Assert.Equal(6, typewriter.VisibleLength);
        Assert.Equal(6f, text.material.GetFloat("_LetterIdToShow"));
        Assert.Equal(1 / 30f, shownAt[2] - shownAt[1], 3);
        Assert.Equal(0.2f, shownAt[4] - shownAt[3], 1);
        Assert.InRange(finishedAt - shownAt[5], 0.5f, 0.6f);
    }

    [Fact]
    public void ProcessorSplitsTagsFromVisibleText()
    {
        MarkupTextProcessor.Initialize();
        // The visible count of 9 counts the unknown <x> tag as three letters but not the <i> tag:
        // 3 for "Hi ", 3, 2 for "ab", 1 for "!". The wait sits after seven visible characters.
        MarkupTextProcessor.ProcessText("<speed=0.5 end=2 ease=easeInQuad/>Hi <x>a<wait=1.5/>b<i>!", out var output, out var visible, out var tags);

        Assert.Equal("Hi <x>ab<i>!", output);
        Assert.Equal(9, visible);
        var speed = Assert.IsType<SpeedTag>(tags[0]);
        Assert.Equal((0, 0.5f, 2f, PennerEasingFunctions.Function.InQuad, Closing.Empty), (speed.At, speed.Start, speed.End, speed.Easing.EasingFunction, speed.Closing));
        var wait = Assert.IsType<WaitTag>(tags[1]);
        Assert.Equal((7, 1.5f), (wait.At, wait.Value));
        Assert.IsType<UnityRichTextTag>(tags[2]);
    }
}
