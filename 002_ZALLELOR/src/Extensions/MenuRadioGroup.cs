/*
 * Same attached Group property and registration as MenuEnumGroup, keeping at most one checked
 * MenuItem per group name. The difference is in unchecking: when a checked item is cleared, the
 * first item registered in its group is checked instead, so the group falls back to that item.
 * This class also leaves IsCheckable alone. A static IsChecking flag is set while a handler
 * changes other items, so the handlers do not react to each other's changes.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ZALLELOR.Extensions {
    public static class MenuRadioGroup
    {
        /// <summary>
        /// Lists keep registration order, which decides the fallback item in OnItemUnchecked; items
        /// stay referenced until their group is cleared or changed.
        /// </summary>
        private static Dictionary<string, List<MenuItem>> Groups = new Dictionary<string, List<MenuItem>>();
        private static bool IsChecking = false;

        public static DependencyProperty GroupProperty = DependencyProperty.RegisterAttached("Group", typeof(string), typeof(MenuRadioGroup), new PropertyMetadata(GroupChanged));
                
        public static string GetGroup(MenuItem oMenuItem)
        {
            return (string)oMenuItem.GetValue(GroupProperty);
        }
        public static void SetGroup(MenuItem oMenuItem, string szValue)
        {
            oMenuItem.SetValue(GroupProperty, szValue);
        }


        private static void GroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            MenuItem  oItem = d as MenuItem;
            string szOldGroup = e.OldValue as string;
            string szNewGroup = e.NewValue as string;

            if (!string.IsNullOrEmpty(szOldGroup)) {
                List<MenuItem> kGroup;

                if (Groups.TryGetValue(szOldGroup, out kGroup)) {
                    kGroup.Remove(oItem);
                }

                oItem.Checked   -= OnItemChecked;
                oItem.Unchecked -= OnItemUnchecked;
            }

            if (!string.IsNullOrEmpty(szNewGroup)) {
                List<MenuItem> aGroup;

                if (!Groups.TryGetValue(szNewGroup, out aGroup)) {
                    aGroup = new List<MenuItem>();
                    Groups.Add(szNewGroup, aGroup);
                }

                // An already checked item joining a group that has a checked member is cleared
                // before its handlers are attached, so the first checked member wins.
                if (oItem.IsChecked) {
                    if (aGroup.Find((m) => m.IsChecked) != null) {
                        oItem.IsChecked = false;
                    }
                }

                aGroup.Add(oItem);
                oItem.Checked   += OnItemChecked;
                oItem.Unchecked += OnItemUnchecked;
            }
        }



        private static void OnItemUnchecked(object sender, RoutedEventArgs e)
        {
            if (IsChecking) {
                return;
            }

            string szGroup = GetGroup(sender as MenuItem);

            try
            {
                IsChecking = true;

                // Index 0 is the first item that joined the group; if it is the one being
                // unchecked, it is checked again. IsChecking keeps its Checked event from running
                // OnItemChecked.
                Groups[szGroup][0].IsChecked = true;
            }
            finally
            {
                IsChecking = false;
            }
        }


        private static void OnItemChecked(object sender, RoutedEventArgs e)
        {
            if (IsChecking) {
                return;
            }

            MenuItem oItem = sender as MenuItem;
            string szGroup = GetGroup(oItem);

            try {
                IsChecking = true;

                // Clearing the others raises their Unchecked events, which return early because
                // IsChecking is set; otherwise each would check the group's first item.
                foreach (MenuItem item in Groups[szGroup].FindAll(m => m != oItem)) {
                    item.IsChecked = false;
                }
            }
            finally {
                IsChecking = false;
            }
        }
    }

}
