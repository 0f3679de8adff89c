// Stand-in for the Unity engine's input module (UnityEngine.EventSystems): the host's simulated pointer click on a named UI object.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class UIHost
    {
        /// <summary>What EventSystem.IsPointerOverGameObject() answers; the host sets it, default false.</summary>
        public static bool PointerOverGameObject { get; set; }

        /// <summary>
        /// A left click on go as Unity's input module sends it: pointer down to the first object from go up its parents that
        /// handles it, pointer up to the pressed object, pointer click if the pressed object is also go's click handler
        /// (Button.onClick). Not reached (false) when go is inactive, under a CanvasGroup that does not block raycasts, or
        /// when its nearest GraphicRaycaster is disabled. Exceptions in handlers are logged, as Unity does.
        /// Returns whether any handler received an event.
        /// </summary>
        public static bool Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy || !Reachable(go)) return false;
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = Input.mousePosition };
            var downGo = Handler<IPointerDownHandler>(go);
            var clickGo = Handler<IPointerClickHandler>(go);
            var down = Execute<IPointerDownHandler>(downGo, h => h.OnPointerDown(data));
            var press = downGo ?? clickGo;
            var up = Execute<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            var click = press != null && press == clickGo && Execute<IPointerClickHandler>(press, h => h.OnPointerClick(data));
            return down || up || click;
        }

        static bool Reachable(GameObject go)
        {
            bool raycasterSeen = false;
            for (var t = go.transform; t != null; t = t.parent)
            {
                var group = t.gameObject.GetComponent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts) return false;
                var rc = t.gameObject.GetComponent<GraphicRaycaster>();
                if (rc != null && !raycasterSeen) { if (!rc.enabled) return false; raycasterSeen = true; }
            }
            return true;
        }

        static bool Receives(Component c) => !(c is Behaviour b) || (b.enabled && b.gameObject.activeInHierarchy);

        /// <summary>The first object from go up its parents with an enabled component implementing T, or null.</summary>
        static GameObject Handler<T>(GameObject go) where T : class, IEventSystemHandler
        {
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.GetComponents<Component>())
                    if (c is T && Receives(c)) return t.gameObject;
            return null;
        }

        static bool Execute<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            if (go == null) return false;
            bool any = false;
            foreach (var c in new List<Component>(go.GetComponents<Component>()))
            {
                if (!(c is T h) || !Receives(c)) continue;
                any = true;
                try { call(h); } catch (Exception e) { Debug.LogException(e); }
            }
            return any;
        }
    }
}
