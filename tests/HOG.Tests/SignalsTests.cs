// A dispatched signal reaches the listeners of its class and those registered by its hash.
using Xunit;
using Zenlevel.HOG.GameMode;
using Zenlevel.HOG.Messaging;

public class SignalsTests
{
    [Fact]
    public void DispatchReachesListenersByTypeAndByHash()
    {
        long score = 0;
        int hashCalls = 0;
        Callback<long, ScoreType> onScore = (amount, type) => score += amount;
        Callback onHash = () => hashCalls++;
        Signals.Get<ScoreAddedSignal>().AddListener(onScore);
        // The hash key is the signal class's full name, so a listener under that string hears
        // ScoreAddedSignal dispatches.
        Signals.AddListenerToHash("Zenlevel.HOG.GameMode.ScoreAddedSignal", onHash);

        // Both listeners hear the first dispatch, but the hash listener is gone before the second,
        // so score sums 50 + 20 = 70 while hashCalls stays at 1.
        Signals.Get<ScoreAddedSignal>().Dispatch(50, ScoreType.Pick);
        Signals.RemoveListenerFromHash("Zenlevel.HOG.GameMode.ScoreAddedSignal", onHash);
        Signals.Get<ScoreAddedSignal>().Dispatch(20, ScoreType.Pick);
        Signals.Get<ScoreAddedSignal>().RemoveListener(onScore);

        Assert.Equal(70, score);
        Assert.Equal(1, hashCalls);
    }
}
