// The engine stand-in is one global player loop: tests run one at a time, each as a new play session.
using System.Collections;
using System.Reflection;
using UnityEngine;
using Zenlevel.HOG.Messaging;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
[assembly: NewSession]

/// <summary>Before each test: no objects, and no signal listeners left by the managers of the test before.</summary>
public sealed class NewSessionAttribute : Xunit.Sdk.BeforeAfterTestAttribute
{
    public override void Before(MethodInfo methodUnderTest)
    {
        EngineLoop.Reset();
        foreach (var f in typeof(Signals).GetFields(BindingFlags.NonPublic | BindingFlags.Static)) ((IDictionary)f.GetValue(null)).Clear();
    }
}
