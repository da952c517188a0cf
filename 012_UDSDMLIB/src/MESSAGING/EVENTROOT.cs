/*
 * Groups the numeric event identifiers that Messenger uses as dictionary keys for subscriptions
 * and queued notifications. Each value is a mutable static field rather than a const, so it cannot
 * serve as a switch case label. Messenger keys on the uint alone, so groups are told apart only by
 * their numbers.
 */
namespace UDSDMLIB.MESSAGING {
    public static class EVENTROOT {

        /// <summary>
        /// Application-level events, numbered from 1 upward. Messenger's worker compares each
        /// dequeued event with EVENT_APP_CLOSING and ends its loop after posting that event's
        /// handlers.
        /// </summary>
        public static class APPCONTROL {
            /// <summary>
            /// Numbers are assigned by hand, so a new event needs a value not used in any group.
            /// </summary>
            public static uint EVENT_UPDATE_CHARTS = 1;
            public static uint EVENT_APP_CLOSING = 2;
            public static uint EVENT_CHART_CONFG_CHANGED = 3;
            public static uint EVENT_DATA_MODEL_CHANGED = 4;
            public static uint EVENT_TOGGLE_ZOOM = 5;
            public static uint EVENT_ZOOM_CHANGED = 6;
            public static uint EVENT_ZOOM_REZOOM = 7;
            public static uint EVENT_LANGUAGE_CHANGED = 8;
            public static uint EVENT_UPDATE_LANG_STRINGS = 9;
            public static uint EVENT_UPDATE_CHARTS_RESET_PLOT = 10;
            public static uint EVENT_TAB_VIEW_CHANGED = 11;
            public static uint EVENT_TRIMX_SWITCH = 12;
            public static uint EVENT_CLOSE_APPLICATION = 13;
            public static uint EVENT_CURVE_MARK_POINTS = 14;
            public static uint EVENT_CURVE_SMOOTH = 15;
            public static uint EVENT_CURVE_BAR = 16;
            public static uint EVENT_CURVE_NORM_DATA = 17;
            public static uint EVENT_CURVE_CRASH_DATA = 18;
            public static uint EVENT_CURVE_2HZ_DATA = 19;
            public static uint EVENT_INIT_CHARTS = 20;
            public static uint EVENT_SLIDER_MOVED = 21;
            public static uint EVENT_LOAD_NEW_DATA_MODEL = 22;
            public static uint EVENT_COPY_CHART_BMP = 23;
            public static uint EVENT_COPY_CHART_VECTOR = 24;
            public static uint EVENT_OPEN_AVERAGE_CALC_WIND = 25;
            public static uint EVENT_OPEN_DEVICE_CORE_DATA = 26;
            public static uint EVENT_RELEASE_CHARTS = 28;
            public static uint EVENT_DRAW_SNAP = 29;
            public static uint EVENT_PRI_TO_UDS_COMPLETED = 30;
            public static uint EVENT_ZOOM_GLOBAL = 31;
            public static uint EVENT_UPDATE_ZOOM_LIMITS = 32;
            public static uint EVENT_DRAW_SURFACE_RESIZED = 33;
            public static uint EVENT_3D_ROTATION = 34;
            public static uint EVENT_UPDATE_EVENT_EXPLANATION = 35;
        }

        /// <summary>
        /// Chart and tree-view mouse events, kept in a higher numeric range so they do not collide
        /// with APPCONTROL values.
        /// </summary>
        public static class MOUSE {
            public static uint EVENT_CHART_MOUSE_MOVE = 10000;
            public static uint EVENT_CHART_MOUSE_ENTER = 10001;
            public static uint EVENT_CHART_MOUSE_LEAVE = 10002;
            public static uint EVENT_CHART_MOUSE_LEFT_DOWN = 100003;
            public static uint EVENT_CHART_MOUSE_LEFT_UP = 100004;
            public static uint EVENT_CHART_MOUSE_WHEEL_ZOOM_UP = 100005;
            public static uint EVENT_CHART_MOUSE_WHEEL_ZOOM_DOWN = 10006;
            public static uint EVENT_CHART_MOUSE_WHEEL_SCROLL_RIGHT = 100007;
            public static uint EVENT_CHART_MOUSE_WHEEL_SCROLL_LEFT = 10008;
            public static uint EVENT_MOUSE_CLICK_TREEVIEW_ITEM = 10009;

        }
        /// <summary>
        /// Side tab and tree-view events starting at 20000. A value reused from another group would
        /// share that group's subscriber list in Messenger.
        /// </summary>
        public static class SIDETABCONTROL {
            public static uint EVENT_RELOAD_VIEWMODEL = 20000;
            public static uint EVENT_DELETE_TAB_TREEVIEW = 20001;
            public static uint EVENT_REFRESH_TREE_VIEW = 20002;
            public static uint EVENT_CHANGE_SELECTED_CHART = 20003;
        }
    }



}
