using GalsaNia.Core.DataBinding;
using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.Modules.Friends.Scripts;
using GalsaNia.Quatatia.Modules.Windows;
using Quatatia.Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Quatatia.Tests.UI
{
    // A list row of a window: its view model fills the row's texts, and a button in the row finds
    // the row's view model through its Binder, as the windows' click handlers do.
    [Collection(StaticState.Name)]
    public class ViewModelBindingTests
    {
        private static T Child<T>(GameObject parent, string name) where T : Component
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child.AddComponent<T>();
        }

        [Fact]
        public void TheRowShowsItsDataAndItsButtonsBindToTheRowNotTheWindow()
        {
            using (new GameServices())
            {
                var window = new GameObject("FriendsWindow").AddComponent<BaseWindow>();
                var row = Child<FriendSuggestionViewModel>(window.gameObject, "Row");
                row.FriendName = Child<Text>(row.gameObject, "Name");
                row.FriendLevel = Child<Text>(row.gameObject, "Level");
                var invite = Child<Binder>(row.gameObject, "Invite");
                // A row without data is hidden from its first frame.
                Assert.False(row.gameObject.activeSelf);

                row.FriendSuggestion = new VOFriendSuggestion { Name = "Ada", Level = 7, Settings = new FriendSuggestionSettings() };
                Assert.True(row.gameObject.activeSelf);
                Assert.Equal("Ada", row.FriendName.text);
                Assert.Equal("7", row.FriendLevel.text);

                Assert.Same(row, invite.GetViewModel());
                Assert.Same(window, Child<Binder>(window.gameObject, "Close").GetViewModel());
                Assert.Null(new GameObject("Loose").AddComponent<Binder>().GetViewModel());
            }
        }
    }
}
