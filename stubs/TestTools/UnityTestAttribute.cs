// Stand-in for Unity's test runner: [UnityTest] runs an IEnumerator test on the engine stand-in's frame loop; an error log fails the test.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using NUnit.Framework;
using NUnit.Framework.Interfaces;
using NUnit.Framework.Internal;
using NUnit.Framework.Internal.Builders;
using NUnit.Framework.Internal.Commands;

namespace UnityEngine.TestTools
{
    [AttributeUsage(AttributeTargets.Method)]
    public class UnityTestAttribute : NUnitAttribute, ISimpleTestBuilder, IImplyFixture, IWrapTestMethod
    {
        /// <summary>Built as a test with an expected result, so NUnit accepts the IEnumerator return; UnityTestCommand never compares it.</summary>
        public TestMethod BuildFrom(IMethodInfo method, Test suite)
        {
            var parms = new TestCaseParameters(new object[0]) { ExpectedResult = new object() };
            return new NUnitTestCaseBuilder().BuildTestMethod(method, suite, parms);
        }

        public TestCommand Wrap(TestCommand command) => new UnityTestCommand(command);
    }

    /// <summary>
    /// Runs inside SetUp/TearDown: starts the test's IEnumerator as a coroutine on the engine host and steps frames until
    /// it ends. Nested IEnumerators are driven here, so exceptions from the test's own code reach NUnit as they are; other
    /// yields (null, WaitForSeconds, ...) go to the engine. Fails on an escaping exception, on an error or exception log
    /// (during SetUp too, when the Zenject fixture watches), or after MaxGameSeconds of game time / MaxFrames frames.
    /// </summary>
    internal class UnityTestCommand : DelegatingTestCommand
    {
        const float MaxGameSeconds = 600f;
        const int MaxFrames = 100000;

        public UnityTestCommand(TestCommand inner) : base(inner) { }

        public override TestResult Execute(TestExecutionContext context)
        {
            var result = context.CurrentResult;
            bool ownWatch = LogWatch.Start();
            var state = new RunState();
            try
            {
                if (LogWatch.Error != null) { result.SetResult(ResultState.Failure, "Error logged before the test ran: " + LogWatch.Error); return result; }
                var routine = Invoke(context) as IEnumerator;
                if (routine != null)
                {
                    // Unity's runner yields a frame after each [SetUp] method, so the body runs inside a later frame: after the
                    // Start of what SetUp created, and what it destroys before its first yield is gone at the end of that frame.
                    EngineHost.StartCoroutine(Drive(routine, state, (Test.Parent as Test)?.SetUpMethods?.Length ?? 0));
                    float start = Time.time;
                    for (int frames = 0; !state.Done && state.Exception == null && LogWatch.Error == null; frames++)
                    {
                        if (Time.time - start > MaxGameSeconds || frames > MaxFrames)
                            throw new AssertionException($"[UnityTest] did not finish within {MaxGameSeconds} s of game time or {MaxFrames} frames");
                        EngineHost.Step();
                    }
                }
                if (state.Exception != null) result.RecordException(state.Exception);
                else if (LogWatch.Error != null) result.SetResult(ResultState.Failure, "Error logged during the test: " + LogWatch.Error);
                else result.SetResult(ResultState.Success);
            }
            catch (Exception e)
            {
                result.RecordException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
            finally
            {
                state.Cancelled = true;
                if (ownWatch) LogWatch.Stop();
            }
            return result;
        }

        object Invoke(TestExecutionContext context)
        {
            var test = (TestMethod)Test;
            return test.Method.MethodInfo.Invoke(context.TestObject, test.Arguments);
        }

        class RunState { public bool Done, Cancelled; public Exception Exception; }

        static IEnumerator Drive(IEnumerator root, RunState state, int setUps)
        {
            for (; setUps > 0; setUps--) yield return null;
            var stack = new Stack<IEnumerator>();
            stack.Push(root);
            while (stack.Count > 0 && !state.Cancelled)
            {
                bool moved;
                object current = null;
                try
                {
                    moved = stack.Peek().MoveNext();
                    if (moved) current = stack.Peek().Current;
                }
                catch (Exception e)
                {
                    state.Exception = e;
                    yield break;
                }
                if (!moved) { stack.Pop(); continue; }
                if (current is IEnumerator nested) { stack.Push(nested); continue; }
                yield return current;
            }
            state.Done = true;
        }
    }

    /// <summary>Keeps the first error, exception or assert message logged through Debug while a test runs.</summary>
    internal static class LogWatch
    {
        static bool active;
        public static string Error { get; private set; }

        static void OnLog(LogType type, string message)
        {
            if (Error == null && (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)) Error = message;
        }

        /// <summary>False if already watching (the error seen so far is kept).</summary>
        public static bool Start()
        {
            if (active) return false;
            active = true;
            Error = null;
            EngineHost.LogMessage += OnLog;
            return true;
        }

        public static string Stop()
        {
            if (!active) return null;
            active = false;
            EngineHost.LogMessage -= OnLog;
            var e = Error;
            Error = null;
            return e;
        }
    }
}
