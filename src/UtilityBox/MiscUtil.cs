/*
 * Static Unity helpers that run inside the player loop. They cover coroutine waits and timers (to
 * be started with StartCoroutine), call-site logging and OnGUI text, per-frame change and interval
 * checks, time formatting, list popping, delayed and reflective method calls, look-at and rotation
 * maths, keyboard character reading, and scene or time-scale control. Apart from one shared static
 * GUIStyle, the class keeps no state of its own. The change and interval checks store their state
 * in the caller's ref fields, so those fields must live across frames. Some work is handed to
 * StringUtil, TweenUtil, NumberUtil and ClassUtil.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UtilityBox
{
    public static class MiscUtil
    {
        /// <summary>
        /// Returns the index of closest point from an array of points in reference to a base point
        /// </summary>
        /// <param name="otherPoints"></param>
        /// <param name="referencePoint"></param>
        /// <returns></returns>
        public static int FindIndexOfClosestPoint(Vector3[] otherPoints, Vector3 referencePoint)
        {
            // Stays -1 when otherPoints is empty, so callers must check for -1 before indexing.
            int curClosestPointIndex = -1;

            float minDistance = Mathf.Infinity;

            Vector3 currentPosition = referencePoint;

            // Squared distances sort in the same order as real distances, so no square root is
            // taken. The strict < keeps the lowest index when two points tie.
            for (int i = 0; i < otherPoints.Length; i++)
            {
                Vector3 dif = otherPoints[i] - currentPosition;
                float distance = dif.sqrMagnitude;

                if (distance < minDistance)
                {
                    curClosestPointIndex = i;
                    minDistance = distance;
                }
            }

            return curClosestPointIndex;
        }

        /// <summary>
        /// Waits until checkMethod returns true.
        /// </summary>
        /// <param name="checkMethod"></param>
        /// <returns></returns>
        public static IEnumerator WaitIfFalse(Func<bool> checkMethod)
        {
            // The check runs once per frame. If it is already true on the first call, the
            // coroutine ends without waiting a frame.
            while (!checkMethod())
            {
                yield return null;
            }
        }

        public static IEnumerator WaitIfNull<T>(Func<T> objectToNullCheck) where T : class
        {
            // Because T only has a class constraint, == here compares references. A destroyed
            // Unity object that is still referenced is not treated as null.
            while (objectToNullCheck() == null)
            {
                yield return null;
            }
        }

        public static IEnumerator PauseForSeconds(float time)
        {
            // Time.time is scaled time. While Time.timeScale is 0 it stops advancing and this loop
            // keeps waiting.
            var start = Time.time;

            while (Time.time < start + time)
            {
                yield return null;
            }
        }

        public static IEnumerator WaitForSecondsEx(float delay, bool isRealTime = false)
        {
            // WaitForSecondsRealtime ignores Time.timeScale. WaitForSeconds is stretched or paused
            // by it.
            if (isRealTime)
            {
                yield return new WaitForSecondsRealtime(delay);
            }
            else
            {
                yield return new WaitForSeconds(delay);
            }
        }

        public static async Task WaitForSecondsAsync(float delay)
        {
            // Task.Delay runs on a .NET timer, independent of frames and of Time.timeScale.
            await Task.Delay(TimeSpan.FromSeconds(delay));
        }

        public static IEnumerator WaitForTask(Task task)
        {
            // IsCompleted is also true for faulted or canceled tasks, and their exception is not
            // rethrown here.
            yield return new WaitUntil(() => task.IsCompleted);
        }

        /// <summary>
        /// Runs a timer and calls onFinish after time has been completed.
        /// onChange is called every frame with the elapsed time, or the remaining time if isDecrementTimer is set
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static IEnumerator RunTimer(float time, Action<float> onChange, Action onFinish = null, bool isDecrementTimer = false)
        {
            // Example with time 1 and a steady deltaTime of 0.4: onChange receives 0, 0.4 and 0.8
            // on three frames, or 1, 0.6 and 0.2 when isDecrementTimer is set. Then elapsedTime
            // reaches 1.2 and the loop exits. The first report comes before any frame has passed.
            var elapsedTime = 0f;

            while (elapsedTime < time)
            {
                float timerStep = isDecrementTimer ? time - elapsedTime : elapsedTime;
                onChange?.Invoke(timerStep);

                elapsedTime += Time.deltaTime;
                yield return null;
            }

            // After the loop, onChange gets elapsedTime in both modes, and that can exceed time
            // (1.2 in the example above). A time of zero or less skips the loop: onChange gets 0
            // and onFinish runs in the same frame.
            onChange?.Invoke(elapsedTime);

            onFinish?.Invoke();
        }

        public static void TakeScreenshot(string fileName = null)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                var curScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();

                // The default name is built from the scene name, the screen size as width x
                // height, realtimeSinceStartup rounded to 4 decimals and a 5-character string from
                // StringUtil.RandomString, ending in ".png". The extra random part keeps two
                // captures in the same instant from sharing a name.
                var sceneName = "Scene-" + curScene.name;
                var screenSize = "-" + Screen.width + "x" + Screen.height + "-";
                var timeStamp = Math.Round(Time.realtimeSinceStartup, 4) + "-" + StringUtil.RandomString(5, true, true);
                var fileType = ".png";

                fileName = sceneName + screenSize + timeStamp + fileType;
            }

            // The log line is written as soon as the capture is requested.
            ScreenCapture.CaptureScreenshot(fileName);
            Debug.Log("Screenshot saved. File: " + fileName);
        }

        /// <summary>
        /// Logs where this method was called from -> class, method
        /// </summary>
        /// <param name="appendMsg"></param>
        /// <param name="frameIndex"></param>
        public static void LogLocation(this MonoBehaviour behaviour, string appendMsg = null, int frameIndex = 1)
        {
            // The StackTrace is created here, so frame 0 is this method and the default frameIndex
            // of 1 is whoever called LogLocation. Pass 2 to report the caller one level further
            // up.
            string resultMsg = FormatStackTraceMessage(appendMsg, new System.Diagnostics.StackTrace(true), frameIndex, logFile: false);

            // The Unity null check is also true for a destroyed behaviour. Such a call logs
            // without a context object instead of touching its gameObject.
            if (behaviour == null)
            {
                Debug.Log(resultMsg.Color(Colors.orange));
                return;
            }

            // Passing the gameObject as context lets the console entry highlight that object when
            // clicked.
            Debug.Log(resultMsg.Color(Colors.orange), behaviour.gameObject);
        }

        public static void LogLocationEx<T>(this T classType, string appendMsg = null, int frameIndex = 1) where T : class
        {
            // No context object is passed, so this variant works for any class but the log entry
            // is not linked to a scene object.
            string resultMsg = FormatStackTraceMessage(appendMsg, new System.Diagnostics.StackTrace(true), frameIndex, logFile: false);
            Debug.Log(resultMsg.Color(Colors.orange));
        }

        private static string FormatStackTraceMessage(string appendMsg, System.Diagnostics.StackTrace stackTrace, int frameIndex, bool logFile = false)
        {
            string resultMsg = null;

            // frameIndex must fall inside the captured trace. MethodBase.ToString yields the
            // return type, name and parameter types, which FormatNamespacedMethodVariableName
            // shortens.
            string methodVariableName = stackTrace.GetFrame(frameIndex).GetMethod().ToString();
            resultMsg += "METHOD: " + FormatNamespacedMethodVariableName(methodVariableName);

            // Both callers pass logFile false, so file and line are only added if a caller opts
            // in.
            if (logFile)
            {
                resultMsg += "\nFILE: " + stackTrace.GetFrame(frameIndex).GetFileName();
                resultMsg += " LINE: " + stackTrace.GetFrame(frameIndex).GetFileLineNumber();
            }


            // appendMsg is added after one space only when IsValidString accepts it with
            // whitespace disallowed.
            if (appendMsg.IsValidString(allowWhitespace: false))
            {
                resultMsg += " " + appendMsg;
            }


            return resultMsg;

        }

        private static string FormatNamespacedMethodVariableName(string fullMethodName)
        {
            // The head before '(' carries the return type and method name (e.g. "Void Update"). It
            // goes through GetLastNameInNamespacedString only if it contains a dot.
            string resultMethodName = StringUtil.GetStringBeforeChar(fullMethodName, '(');
            string methodNameNoDot = resultMethodName.Contains(".") ? StringUtil.GetLastNameInNamespacedString(resultMethodName) : resultMethodName;

            // The parameter text is split on ','. Each item containing a dot is shortened, and
            // other items, including any leading space left after the comma, are kept as they are.
            string[] parameterNames = StringUtil.GetStringBetweenTwoStrings(fullMethodName, "(", ")").Split(',');

            List<string> parameterNamesList = new List<string>();
            for (int i = 0; i < parameterNames.Length; i++)
            {
                string variableName = parameterNames[i];
                string formattedName = variableName.Contains(".") ? StringUtil.GetLastNameInNamespacedString(variableName) : variableName;
                parameterNamesList.Add(formattedName);
            }

            // The shortened parameters are rejoined with ", " and wrapped in the given brackets,
            // then placed after the method head and a space.
            string resultParameters = StringUtil.JoinStringsWithDelimiter(parameterNamesList.ToArray(), ", ", "(", ")");

            return methodNameNoDot + " " + resultParameters;
        }

        /// <summary>
        /// Based Struct types: int, float, bool
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="variables"></param>
        public static void Print<T>(params T[] variables) where T : struct
        {
            string msg = null;
            for (int i = 0; i < variables.Length; i++)
            {
                T variable = variables[i];

                // The separator goes after every value except the last. Print(1, 2) logs "Val: 1,
                // Val: 2".
                string appendStr = i < variables.Length - 1 ? ", " : string.Empty;

                msg += "Val: " + variable + appendStr;
            }

            Debug.Log(msg);
        }

        /// <summary>
        /// Variable Name and Value passed in as a struct value tuple! 
        /// e.g. Print(("variableName", 5), ("secondVariable", 10))
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="variableTuples"></param>
        public static void Print<T>(params (string variableName, T val)[] variableTuples) where T : struct
        {
            string msg = null;
            for (int i = 0; i < variableTuples.Length; i++)
            {
                (string variableName, T val) variableTuple = variableTuples[i];

                string appendStr = i < variableTuples.Length - 1 ? ", " : string.Empty;

                // Every tuple must use the same T. Print(("a", 5), ("b", 10)) logs "a: 5, b: 10".
                msg += variableTuple.variableName + ": " + variableTuple.val + appendStr;
            }

            Debug.Log(msg);
        }

        /// <summary>
        /// One GUIStyle instance is shared by PrintOnGUI, PrintOnGUIFromPos and the parameterless
        /// SetGUIStyle. Each call overwrites its font size, wrap and colour before use.
        /// </summary>
        static GUIStyle _guiStyle = new GUIStyle();
        /// <summary>
        /// GUILayout calls only work inside an OnGUI method. Each call adds one label to the
        /// current layout.
        /// </summary>
        public static void PrintOnGUI(string text, int fontSize = 25, Color? color = null)
        {
            SetGUIStyle(_guiStyle, fontSize, color);

            GUILayout.Label(text, _guiStyle);
        }

        public static void PrintOnGUIFromPos(Vector3 worldspacePos, string text, Vector2 posOffset = default, int fontSize = 25, Color? color = null)
        {
            SetGUIStyle(_guiStyle, fontSize, color);

            GUIContent content = new GUIContent(text);
            // The label rect is sized from the style after restyling, so fontSize affects the
            // measured size.
            Vector2 rectSize = _guiStyle.CalcSize(content);

            // The world position is turned into a screen point by the GetScreenSpaceCoordinate
            // extension, and posOffset is added before drawing.
            Vector2 screenPos = worldspacePos.GetScreenSpaceCoordinate();

            UnityEngine.GUI.Label(new Rect(screenPos + posOffset, rectSize), text, _guiStyle);
        }

        public static GUIStyle SetGUIStyle(int fontSize = 25, Color? color = null, bool wordWrap = true)
        {
            return SetGUIStyle(_guiStyle, fontSize, color, wordWrap);
        }

        public static GUIStyle SetGUIStyle(GUIStyle guiStyle, int fontSize = 25, Color? color = null, bool wordWrap = true)
        {
            guiStyle.fontSize = fontSize;
            guiStyle.wordWrap = wordWrap;
            // A null colour falls back to white, so omitting it also resets a colour left by an
            // earlier call.
            guiStyle.normal.textColor = color ?? Color.white;

            return guiStyle;
        }

        /// <summary>
        /// Checks whether object is null. Prints error message if it is null
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="debugLog"></param>
        /// <returns></returns>
        public static bool IsNull<T>(T obj, bool debugLog = true) where T : class
        {
            // With only a class constraint, == is a reference comparison here. A destroyed
            // UnityEngine.Object is not reported as null by this method.
            if (obj == null)
            {
                if (debugLog)
                {
                    Debug.Log(String.Format("Object of type {0} is null", typeof(T)));
                }

                return true;
            }

            return false;
        }

        public static void OnValueChange<T>(T currentValue, ref T oldValue, Action<T> OnValueChange)
        {
            // currentValue must not be null when T is a reference type, because Equals is called
            // on it. The callback runs before oldValue is overwritten, so it still sees the
            // previous stored value through the ref field.
            if (!currentValue.Equals(oldValue))
            {
                OnValueChange?.Invoke(currentValue);

                oldValue = currentValue;
            }
        }

        /// <summary>
        /// Returns the distance moved between 2 pos
        /// </summary>
        /// <param name="currentPos"></param>
        /// <param name="oldPos"></param>
        /// <returns></returns>
        public static float CalcSpeed(Vector3 currentPos, ref Vector3 oldPos)
        {
            // The distance since the previous call is multiplied by 100. It is not divided by
            // elapsed time, so the result depends on how often this is called.
            float speed = (currentPos - oldPos).magnitude;

            // The caller's field is updated here, so the next call measures from this position.
            oldPos = currentPos;

            return speed * 100;
        }

        /// <summary>
        /// Checks if value has changed based on the interval. 
        /// e.g. value 5 at interval 3, 0-2 1, 3-5 1, 6-8 2, 9-11 3
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="curValue"></param>
        /// <param name="interval"></param>
        /// <param name="onValueChange"></param>
        public static void OnValueChange(ref int oldValue, int curValue, int interval, Action<int> onValueChange)
        {
            // oldValue stores the bucket number, not the raw value. With interval 3, curValue 5
            // gives (int)1.67 = 1 and 6 gives 2. Truncation goes toward zero, so -2 through 2 all
            // land in bucket 0.
            OnValueChange(
                currentValue: (int)(curValue / (float)interval),
                oldValue: ref oldValue,
                OnValueChange: onValueChange
            );
        }

        public static bool ReturnTrueOnInterval(ref float timeKeeper, float intervalTime = 1f)
        {
            // timeKeeper moves forward by one interval per true result instead of jumping to
            // Time.time. Example: with timeKeeper 0, Time.time 3.5 and interval 1, four
            // consecutive calls return true (0→1, 1→2, 2→3, 3→4) before it returns false.
            if (timeKeeper <= Time.time)
            {
                timeKeeper += intervalTime;

                return true;
            }

            return false;
        }

        public static bool ReturnTrueOnFrameInterval(int frameInterval = 2)
        {
            // frameInterval must not be 0, since the integer % would throw DivideByZeroException.
            // With the default 2, every even frame returns true.
            if (Time.frameCount % frameInterval == 0)
            {
                return true;
            }

            return false;
        }

        public static string GetFormattedTime(float timeInSeconds, bool addLabel = false)
        {
            // Only Minutes and Seconds are printed, so whole hours are dropped: 3725 seconds is 1
            // h 2 min 5 s and prints "02:05" or "02 Min, 05 Sec".
            TimeSpan span = TimeSpan.FromSeconds(timeInSeconds);
            System.Text.StringBuilder timeStr = new System.Text.StringBuilder();

            if (addLabel)
            {
                timeStr.Append(span.Minutes.ToString("00"));
                timeStr.Append(" Min, ");
                timeStr.Append(span.Seconds.ToString("00"));
                timeStr.Append(" Sec");
            }
            else
            {
                timeStr.Append(span.Minutes.ToString("00"));
                timeStr.Append(":");
                timeStr.Append(span.Seconds.ToString("00"));
            }

            return timeStr.ToString();
        }

        public static string GetFormattedTimeOfDay()
        {
            // DateTime.Now is read once, so hour, minute and second come from the same instant.
            // They are printed as 24-hour local time.
            DateTime dateTime = System.DateTime.Now;

            int hour = dateTime.Hour;
            int min = dateTime.Minute;
            int sec = dateTime.Second;

            System.Text.StringBuilder timeStr = new System.Text.StringBuilder();

            timeStr.Append(hour.ToString("00"));
            timeStr.Append(":");
            timeStr.Append(min.ToString("00"));
            timeStr.Append(":");
            timeStr.Append(sec.ToString("00"));

            return timeStr.ToString();
        }

        public static IEnumerator PopListItemCo<T>(List<T> itemList, Action<T> onPopItem, bool isRandom = false, float delay = 1f)
        {
            while (itemList.Count > 0)
            {
                // Random.Range with int arguments excludes the maximum, so any index from 0 to
                // Count - 1 can be chosen. Otherwise items leave from the front.
                int curItemIndex = isRandom ? UnityEngine.Random.Range(0, itemList.Count) : 0;

                T poppedItem = itemList[curItemIndex];
                onPopItem?.Invoke(poppedItem);
                // The item stays in the list during the delay and is removed only afterwards. The
                // callback therefore sees it still present, and changes to the list during the
                // wait affect which index RemoveAt hits.
                yield return new WaitForSeconds(delay);

                itemList.RemoveAt(curItemIndex);
            }
        }

        /// <summary>
        /// Pops obj from List and return item
        /// </summary>
        /// <param name="itemList"></param>
        /// <param name="isRandom"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T PopListItem<T>(List<T> itemList, bool isRandom = false) where T : class
        {
            // An empty list returns null, since T is a reference type.
            if (itemList.Count > 0)
            {
                int curItemIndex = isRandom ? UnityEngine.Random.Range(0, itemList.Count) : 0;

                T poppedItem = itemList[curItemIndex];

                itemList.RemoveAt(curItemIndex);

                return poppedItem;
            }

            return default;
        }

        /// <summary>
        /// Invokes a method after time delay using MonoBehaviour.Invoke with the action's method name.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="timeDelay"></param>
        public static void Invoke(this MonoBehaviour component, Action action, float timeDelay)
        {
            // Only the delegate's method name reaches MonoBehaviour.Invoke. The component itself
            // must have a method with that name, and the delegate's target and any captured
            // variables are not used.
            component.Invoke(action.Method.Name, timeDelay);
        }

        public static Coroutine Invoke<T>(this MonoBehaviour behaviour, Action<T> action, T options, float delay, bool useRealTime = false)
        {
            // The returned Coroutine belongs to behaviour, so it can be stopped with
            // StopCoroutine. It also ends if the behaviour's coroutines are stopped.
            return behaviour.StartCoroutine(invokeCoroutine<T>(behaviour, action, options, delay, useRealTime));
        }

        private static IEnumerator invokeCoroutine<T>(this MonoBehaviour behaviour, Action<T> action, T options, float delay, bool useRealTime)
        {
            if (useRealTime)
            {
                // The realtime wait runs as a nested coroutine on the same behaviour, so
                // Time.timeScale does not delay it. The other branch is scaled.
                yield return behaviour.StartCoroutine(WaitForSecondsEx(delay, true));
            }
            else
            {
                yield return new WaitForSeconds(delay);
            }

            // options is captured when Invoke is called and passed unchanged after the delay.
            action(options);
        }

        /// <summary>
        /// Repeats an action method. Method based on MonoBehaviour.InvokeRepeating
        /// </summary>
        /// <param name="component"></param>
        /// <param name="action"></param>
        /// <param name="time"></param>
        /// <param name="repeatTime"></param>
        public static void InvokeRepeating(this MonoBehaviour component, System.Action action, float time, float repeatTime)
        {
            // As with Invoke, only the method name is used, so the component must have a method
            // with that name.
            component.InvokeRepeating(action.Method.Name, time, repeatTime);
        }

        /// <summary>
        /// Tries to get the component of type className and then invoke the method. can't reference editor classes e.g UnityEditor.
        /// </summary>
        /// <param name="className"></param>
        /// <param name="methodName"></param>
        /// <param name="methodParameters"></param>
        public static void InvokeMethodInScene(string className, string methodName, object[] methodParameters = default)
        {
            InvokeMethodInScene(className, methodName, methodParameters, null);
        }

        /// <summary>
        /// Finds one target object, then calls a public method on it by name through reflection.
        /// Empty names, an unknown type or no object in the scene stop the call early. Parameter
        /// mismatches are only logged.
        /// </summary>
        public static void InvokeMethodInScene(string className, string methodName, object[] methodParameters = default, GameObject objectRef = null)
        {
            if (string.IsNullOrEmpty(className))
            {
                Debug.LogError("className is null or empty");
                return;
            }

            if (string.IsNullOrEmpty(methodName))
            {
                Debug.LogError("methodName is null or empty");
                return;
            }

            Type foundType = null;
            UnityEngine.Object foundObject = null;
            // Without objectRef, GetTypeHelper resolves the name and FindObjectOfType returns one
            // loaded, active object of that type. That object's runtime type, which may be a
            // subclass, is then searched for the method.
            if (objectRef == null)
            {
                Type findedType = GetTypeHelper(className);
                if (findedType.IsNull())
                {
                    return;
                }

                var findObject = UnityEngine.Object.FindObjectOfType(findedType);
                if (findObject.IsNull())
                {
                    return;
                }

                foundType = findObject.GetType();

                if (foundType.IsNull())
                {
                    return;
                }

                foundObject = findObject;
            }
            else
            {
                // With objectRef, the component is looked up by type name on that GameObject only.
                // It must exist there, because its type is read straight away.
                var component = objectRef.GetComponent(className);
                foundType = component.GetType();
                foundObject = component;

            }

            // Type.GetMethod(string) finds public methods only and throws AmbiguousMatchException
            // when the name is overloaded.
            MethodInfo foundMethodInfo = foundType.GetMethod(methodName);

            ParameterInfo[] foundMethodParameters = foundMethodInfo != null ? foundMethodInfo.GetParameters() : null;

            // These checks only log. The invocation below still runs, and MethodInfo.Invoke throws
            // if the argument count or types do not fit.
            if (foundMethodParameters.IsValid() && methodParameters.IsValid() && foundMethodParameters.Length != methodParameters.Length)
            {
                Debug.LogError("FoundMethodParameters count not equal to input method parameters");
            }

            if (foundMethodParameters.IsValid() && methodParameters.IsValid())
            {
                foreach (var methodParameter in methodParameters)
                {
                    if (!ClassUtil.Contains(foundMethodParameters, methodParameter))
                    {
                        Debug.LogError(String.Format("The parameter of type: [{0}] not found in method: [{1}]", methodParameter.GetType(), methodName));
                    }
                }
            }




            if (foundMethodInfo == null)
            {
                Debug.LogError("foundMethodInfo is null");
            }
            else
            {
                // A null methodParameters suits a method with no parameters. The return value of
                // the invoked method is discarded.
                foundMethodInfo.Invoke(foundObject, methodParameters);
            }
        }

        public static Quaternion GetDeltaRotation(Quaternion curRotation, Quaternion lastRotation)
        {
            // Multiplying by the inverse of the last rotation gives the delta in the last
            // rotation's frame, so lastRotation * delta equals curRotation.
            return Quaternion.Inverse(lastRotation) * curRotation;
        }

        public static Vector3 GetDeltaEulerAngles(Quaternion curRotation, Quaternion lastRotation, bool clampIn180 = true)
        {
            Quaternion deltaRotation = MiscUtil.GetDeltaRotation(curRotation, lastRotation);

            // eulerAngles components lie in 0..360, so a 10 degree turn in the negative direction
            // reads 350 and becomes -10 here.
            float x = ClampAngleIn180(deltaRotation.eulerAngles.x);
            float y = ClampAngleIn180(deltaRotation.eulerAngles.y);
            float z = ClampAngleIn180(deltaRotation.eulerAngles.z);

            // With clampIn180 false the raw 0..360 angles are returned and the clamped values go
            // unused.
            return clampIn180 ? new Vector3(x, y, z) : deltaRotation.eulerAngles;
        }

        private static float ClampAngleIn180(float angle)
        {
            // Only the first branch can fire for inputs in 0..360, mapping 181..360 to -179..0.
            if (angle > 180)
                angle -= 360;

            if (angle < -180)
                angle += 360;

            return angle;
        }

        public static void LookAtYAxis_Smooth(GameObject looker, Vector3 lookAtPos, float smoothFactor)
        {
            Quaternion rotation = LookAtYAxis(looker.transform.rotation, looker.transform.position, lookAtPos);
            // RotateTowards caps the turn at Time.deltaTime * smoothFactor degrees, so
            // smoothFactor is a rate in degrees per second. For example, 90 at 60 fps turns at
            // most 1.5 degrees a frame.
            looker.transform.rotation = Quaternion.RotateTowards(looker.transform.rotation, rotation, Time.deltaTime * smoothFactor);
        }

        /// <summary>
        /// Returns lookerRotation. NoLogic to check
        /// </summary>
        /// <param name="lookerRotation"></param>
        /// <param name="lookerPos"></param>
        /// <param name="lookAtPos"></param>
        /// <returns></returns>
        public static Quaternion LookAtYAxis(Quaternion lookerRotation, Vector3 lookerPos, Vector3 lookAtPos)
        {
            Quaternion curRotation = lookerRotation;

            // The full look rotation is computed first. Only its yaw is kept, while pitch and roll
            // come from the rotation passed in.
            lookerRotation = Quaternion.LookRotation(lookAtPos - lookerPos);
            lookerRotation.eulerAngles = new Vector3(curRotation.eulerAngles.x, lookerRotation.eulerAngles.y, curRotation.eulerAngles.z);

            return lookerRotation;
        }

        public static void LookAtYAxis(GameObject looker, Vector3 lookAtPos, float offestRotation = 0)
        {
            LookAtYAxis(looker, lookAtPos, offestRotation, Vector3.up);
        }

        /// <summary>
        /// Locks a object's transform rotation on a set axis
        /// </summary>
        /// <param name="looker"></param>
        /// <param name="lookAtPos"></param>
        /// <param name="offestRotation"></param>
        /// <param name="worldUp"></param>
        public static void LookAtYAxis(GameObject looker, Vector3 lookAtPos, float offestRotation, Vector3 worldUp)
        {
            Transform curTransform = looker.transform;

            Vector3 oldEuler = curTransform.eulerAngles;


            // LookAt sets all three angles. The old Euler angles saved above put back the two axes
            // that should not turn.
            curTransform.LookAt(lookAtPos, worldUp);

            // Only exact up, right or forward are handled. Any other worldUp keeps the full LookAt
            // rotation.
            if (worldUp == Vector3.up)
            {
                curTransform.eulerAngles = new Vector3(oldEuler.x, curTransform.eulerAngles.y, oldEuler.z);
            }
            else if (worldUp == Vector3.right)
            {
                curTransform.eulerAngles = new Vector3(curTransform.eulerAngles.x, oldEuler.y, oldEuler.z);
            }
            else if (worldUp == Vector3.forward)
            {
                curTransform.eulerAngles = new Vector3(oldEuler.x, oldEuler.y, curTransform.eulerAngles.z);
            }

            // The offset is added in degrees along worldUp. With worldUp up and an offset of 90,
            // the final yaw gets 90 more.
            curTransform.eulerAngles += worldUp * offestRotation;
        }

        /// <summary>
        /// By using a custom forward vector, this will rotate an object accordingly based on the inputted lookAtDirection. 
        /// Make sure you use 'Space.Self' when using this method
        /// </summary>
        /// <param name="looker"></param>
        /// <param name="lookAtDirection"></param>
        /// <param name="lookerForwardVector"></param>
        /// <returns></returns>
        public static Quaternion LookAtDirection(this GameObject looker, Vector3 lookAtDirection, Vector3 lookerForwardVector)
        {
            // The direction becomes a rotation whose +z points along it. The helper below then
            // turns the object so its chosen axis points there instead.
            Quaternion rotationFromDirection = Quaternion.LookRotation(lookAtDirection);

            return LookAtRotation(looker, rotationFromDirection, lookerForwardVector);
        }

        /// <summary>
        /// Rotates to lookRotation. If look rotation is not compatible with lookerForwardVector then the rotation method will fail
        /// </summary>
        /// <param name="looker"></param>
        /// <param name="lookRotation"></param>
        /// <param name="lookerForwardVector"></param>
        /// <returns></returns>
        public static Quaternion LookAtRotation(GameObject looker, Quaternion lookRotation, Vector3 lookerForwardVector)
        {
            Transform lookerTransform = looker.transform;
            // The transform is changed in place, and the returned rotation is the final transform
            // rotation.
            lookerTransform.rotation = lookRotation;

            // The offset is applied in local space after the base rotation, so it turns the chosen
            // axis onto the look direction.
            lookerTransform.Rotate(GetForwardVectorAngleOffest(lookerForwardVector), Space.Self);

            return lookerTransform.rotation;
        }

        public static Vector3 GetForwardVectorAngleOffest(Vector3 forwardVector)
        {
            // Only up, right and back have offsets. Vector3 == in Unity compares approximately, so
            // nearly exact unit vectors also match.
            if (forwardVector == Vector3.up)
            {
                return new Vector3(90, 0, 0);
            }
            else if (forwardVector == Vector3.right)
            {
                return new Vector3(0, -90, 0);
            }
            else if (forwardVector == Vector3.back)
            {
                return new Vector3(0, 180, 0);
            }

            // Forward and any other vector fall through to here, log an error and add no rotation.
            Debug.LogError("Custom forward vector is not set, returning default value");
            return Vector3.zero;
        }

        public static void LookAt2D(GameObject looker, Vector3 lookAtPos, float smoothFactor)
        {
            Vector3 lookPosition = (lookAtPos - looker.transform.position).normalized;
            // Atan2 measures the angle from +x, and subtracting 90 turns the object's +y toward
            // the target. A target straight above gives 90 - 90 = 0 degrees around z.
            Quaternion rotation = Quaternion.AngleAxis(Mathf.Atan2(lookPosition.y, lookPosition.x) * Mathf.Rad2Deg - 90, Vector3.forward);

            // As in LookAtYAxis_Smooth, smoothFactor is a turn rate in degrees per second.
            looker.transform.rotation = Quaternion.RotateTowards(looker.transform.rotation, rotation, Time.deltaTime * smoothFactor);
        }

        public static void SetEnableBehaviours(IList<Behaviour> unityBehaviours, bool enable = true)
        {
            // Forwards to the generic version so a plain Behaviour list needs no explicit type
            // argument.
            SetEnableBehaviours<Behaviour>(unityBehaviours, enable);
        }

        /// <summary>
        /// Enables or disables a list of unity behaviours. Pass in generic type or use Behaviour type without needing to explicitly set type
        /// </summary>
        /// <param name="unityBehaviours"></param>
        /// <param name="enable"></param>
        /// <typeparam name="T"></typeparam>
        public static void SetEnableBehaviours<T>(IList<T> unityBehaviours, bool enable = true) where T : Behaviour
        {
            for (int i = 0; i < unityBehaviours.Count; i++)
            {
                var curBehaviour = unityBehaviours[i];

                // A null or destroyed entry is logged and skipped, so the remaining behaviours are
                // still set.
                if (curBehaviour == null)
                {
                    Debug.LogError("curBehaviour is null");
                    continue;
                }

                curBehaviour.enabled = enable;
            }
        }

        public static int? GetInputInt()
        {
            char _char = GetInputChar();

            // Only the first typed character is read. Input of "7" gives 7, while letters, symbols
            // or no input give null.
            if (int.TryParse(_char.ToString(), out int n))
            {
                return n;
            }

            return null;
        }

        public static char GetInputChar(bool useLowerCase = true)
        {
            // Input.inputString holds only this frame's typed characters. With nothing typed the
            // result is '\0', which lowering leaves unchanged.
            char _char = Input.inputString.Length > 0 ? Input.inputString[0] : default;

            if (useLowerCase)
            {
                _char = char.ToLower(_char);
            }

            return _char;
        }

        public static bool GetInputChar_Down(out char _char, bool useLowerCase = true)
        {
            bool isDown = false;

            _char = '\0';
            // Unlike GetInputChar, this returns whether anything was typed, so '\0' output can be
            // told apart from no input. Any further characters this frame are ignored.
            if (Input.inputString.Length > 0)
            {
                _char = Input.inputString[0];

                if (useLowerCase)
                {
                    _char = char.ToLower(_char);
                }

                isDown = true;
            }

            return isDown;
        }

        public static void SetEnableParticleSystems(GameObject particleRoot, bool enable)
        {
            // The search includes particleRoot itself. With this overload, inactive children are
            // not returned.
            var allParticleSystems = particleRoot.GetComponentsInChildren<ParticleSystem>();

            if (allParticleSystems.Length == 0)
            {
                Debug.LogError("Gameobject doesn't contain ParticleSystem");
                return;
            }

            foreach (var particleSystem in allParticleSystems)
            {
                // Emission is switched through the SetEnableEmission extension on each system
                // found.
                particleSystem.SetEnableEmission(enable);
            }
        }

        /// <summary>
        /// Tries up to three lookups and returns the first type found, or null: Type.GetType, then
        /// an assembly named after the text before the first dot, then each assembly referenced by
        /// the executing assembly.
        /// </summary>
        public static Type GetTypeHelper(string TypeName)
        {

            // Try Type.GetType() first. This will work with types defined
            // by the Mono runtime, in the same assembly as the caller, etc.
            var type = Type.GetType(TypeName);

            // If it worked, then we're done here
            if (type != null)
                return type;

            // If the TypeName is a full name, then we can try loading the defining assembly directly
            if (TypeName.Contains("."))
            {

                // Get the name of the assembly (Assumption is that we are using 
                // fully-qualified type names)
                var assemblyName = TypeName.Substring(0, TypeName.IndexOf('.'));

                // Attempt to load the indicated Assembly. Assembly.Load throws when no assembly has
                // that name (a namespace such as "TMPro"); the referenced assemblies are searched then.
                Assembly assembly = null;
                try { assembly = Assembly.Load(assemblyName); } catch (System.IO.FileNotFoundException) { }

                // Ask that assembly to return the proper Type
                type = assembly?.GetType(TypeName);
                // For "UnityEngine.UI.Image" the assembly tried is "UnityEngine". If that assembly
                // loads but lacks the type, the search falls through to the referenced assemblies
                // below.
                if (type != null)
                    return type;

            }

            // Attempt to load required assemblies from the application directory 
            foreach (AssemblyName assem in Assembly.GetExecutingAssembly().GetReferencedAssemblies())
            {
                // Only assemblies referenced by the assembly holding this class are searched, in
                // the order GetReferencedAssemblies lists them.
                var assembly = Assembly.Load(assem);
                if (assembly == null)
                    continue;

                // Ask that assembly to return the proper Type
                type = assembly.GetType(TypeName);
                if (type != null)
                    return type;
            }

            // The type just couldn't be found...
            return null;

        }

        public static void SetExpandSceneHirarchyOnLoad()
        {
            var rootGo = UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects()[0];

            SetExpandRecursive(rootGo, expand: true);
        }

        public static void SetExpandRecursive(GameObject go, bool expand)
        {
        }

        /// <summary>
        /// Pauses all game time (time independant objects and UI still run)
        /// </summary>
        /// <param name="pauseTime"></param>
        public static void PauseTimeScale(bool pauseTime)
        {
            // Unpausing always sets the scale back to 1, not to any earlier value. At 0,
            // Time.deltaTime is 0 and scaled waits such as WaitForSeconds or PauseForSeconds stop
            // advancing.
            Time.timeScale = pauseTime ? 0 : 1;
        }

        public static void ReloadCurrentScene(bool debugLog = false)
        {
            var curScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

            if (debugLog)
            {
                Debug.Log("Reloading scene: " + curScene);
            }

            // LoadScene by name in single mode unloads the current scene and loads a fresh copy,
            // so scene objects are recreated.
            UnityEngine.SceneManagement.SceneManager.LoadScene(curScene);
        }

        /// <summary>
        /// Returns a random float in steps of a certain value
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static float RandomSteps(float min, float max, float step = 1f)
        {
            // NumberUtil logs an error and returns 0 for a step of 0 or less. Otherwise min/step
            // and max/step are truncated to ints, and the int Random.Range excludes the top one.
            // With min 0, max 10 and step 2.5 the results are 0, 2.5, 5 or 7.5, never 10.
            return NumberUtil.RandomSteps(min, max, step);
        }

        public static Quaternion RandomRotation(float min = 0f, float max = 360f)
        {
            // Each axis angle is drawn on its own from min..max and combined through
            // Quaternion.Euler.
            float x = UnityEngine.Random.Range(min, max);
            float y = UnityEngine.Random.Range(min, max);
            float z = UnityEngine.Random.Range(min, max);

            return Quaternion.Euler(x, y, z);
        }

        /// <summary>
        /// Use to run any tween with MonoBehaviour. You can customize the 'from' and 'to' value and also the duration of the tween and also add an action after the tween is finished.
        /// An example looks like this: 
        /// this.RunTween((float val) => 
        /// {
        ///     imgToFade.color = imgToFade.color.WithAlpha(val); 
        /// }, time: 1f);
        /// </summary>
        /// <param name="behaviour"></param>
        /// <param name="onTween"></param>
        /// <param name="time"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="onFinish"></param>
        /// <typeparam name="T"></typeparam>
        public static void RunTween<T>(this T behaviour, Action<float> onTween, float time, float from = 0f, float to = 1f, Action onFinish = null) where T : MonoBehaviour
        {
            // Starts TweenUtil.LerpFloatCo on this behaviour with linear easing from 'from' to
            // 'to' over 'time', then onFinish. The tween stops if the behaviour's coroutines are
            // stopped.
            behaviour.StartCoroutine(
                    TweenUtil.LerpFloatCo(
                        from,
                        to,
                        onTween,
                        time,
                        EaseType.linear,
                        onFinish
                        )
                    );
        }
    }
}
