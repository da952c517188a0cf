/*
 * Adds an attached Group property that lets MenuItems sharing a group name keep at most one item
 * checked: checking an item unchecks the rest, and unchecking the checked item checks it again.
 * The property-changed callback moves the item between name-keyed lists in a static dictionary and
 * wires its Checked and Unchecked handlers. A static IsChecking flag silences the handlers while
 * OnItemChecked clears the other items, which would otherwise re-check themselves through
 * OnItemUnchecked.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ZALLELOR.Extensions {
    public static class MenuEnumGroup
    {
        /// <summary>
        /// Items stay referenced here until their group is cleared or changed; emptied lists remain
        /// in the dictionary.
        /// </summary>
        private static Dictionary<string, List<MenuItem>> Groups = new Dictionary<string, List<MenuItem>>();
        private static bool IsChecking = false;

        public static DependencyProperty GroupProperty = DependencyProperty.RegisterAttached("Group", typeof(string), typeof(MenuEnumGroup), new PropertyMetadata(GroupChanged));
                
        public static string GetGroup(MenuItem oMenuItem)
        {
            return (string)oMenuItem.GetValue(GroupProperty);
        }
        public static void SetGroup(MenuItem oMenuItem, string szValue)
        {
            oMenuItem.SetValue(GroupProperty, szValue);
        }


        private static void GroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            MenuItem oItem = d as MenuItem;
            string szOldGroup = e.OldValue as string;
            string szNewGroup = e.NewValue as string;

            if (!string.IsNullOrEmpty(szOldGroup)) {
                List<MenuItem> kGroup;

                if (Groups.TryGetValue(szOldGroup, out kGroup)) {
                    kGroup.Remove(oItem);
                }

                // Handlers are removed only when leaving a non-empty group, the only case in which
                // they were added.
                oItem.Checked   -= OnItemChecked;
                oItem.Unchecked -= OnItemUnchecked;
            }

            if (!string.IsNullOrEmpty(szNewGroup)) {
                List<MenuItem> aGroup;

                if (!Groups.TryGetValue(szNewGroup, out aGroup)) {
                    aGroup = new List<MenuItem>();
                    Groups.Add(szNewGroup, aGroup);
                }

                // An already checked item joining a group that has a checked member is cleared, so
                // the first checked member wins; the handlers are attached afterwards and do not
                // see this change.
                if (oItem.IsChecked) {
                    if (aGroup.Find((m) => m.IsChecked) != null) {
                        oItem.IsChecked = false;
                    }
                }

                aGroup.Add(oItem);
                oItem.Checked   += OnItemChecked;
                oItem.Unchecked += OnItemUnchecked;
            }

            // Runs on every change, including clearing the group, so the item remains checkable
            // afterwards.
            oItem.IsCheckable = true;
        }



        private static void OnItemUnchecked(object sender, RoutedEventArgs e) {
            if (IsChecking) {
                return;
            }

            MenuItem oItem = sender as MenuItem;
            // Setting IsChecked back raises Checked, which runs OnItemChecked for this item.
            oItem.IsChecked = true;
        }


        private static void OnItemChecked(object sender, RoutedEventArgs e) {
            if (IsChecking) {
                return;
            }

            MenuItem oItem = sender as MenuItem;
            string szGroup = GetGroup(oItem);

            try {
                IsChecking = true;

                // Only the other members are cleared; their Unchecked events return early because
                // IsChecking is set.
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
