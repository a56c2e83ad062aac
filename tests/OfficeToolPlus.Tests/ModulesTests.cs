/*
 * Drives the pop-up input and notification view models directly, with a fake region manager that
 * counts how often each region is cleared. Input tests navigate with or without an InputData
 * parameter, run confirm or cancel, then check the callback and the clearing of InputPanelRegion.
 * The notification test checks that a button removes its message before running its action.
 */
using System;
using System.Collections.Generic;
using OfficeToolPlus.Core.Events.PopMessage;
using OfficeToolPlus.Modules.Notification.ViewModels;
using OfficeToolPlus.Modules.PopInputDialog.PopInputData;
using OfficeToolPlus.Modules.PopInputDialog.ViewModels;
using Prism.Events;
using Prism.Regions;
using Xunit;

namespace OfficeToolPlus.Tests
{
    public class ModulesTests
    {
        /// <summary>
        /// Only RemoveAll has a body, and it just counts calls so tests can assert the region was
        /// emptied exactly once.
        /// </summary>
        private class FakeRegion : IRegion
        {
            public int RemoveAllCalls;
            public void RemoveAll() => RemoveAllCalls++;
        }

        private class FakeRegionManager : IRegionManager, IRegionCollection
        {
            public readonly Dictionary<string, FakeRegion> Made = new Dictionary<string, FakeRegion>();
            public IRegionCollection Regions => this;
            /// <summary>
            /// The indexer creates and caches a region on first lookup, so the test later reads the
            /// same instance; reading Made directly throws if the view model never touched that
            /// name.
            /// </summary>
            public IRegion this[string regionName] => Made.TryGetValue(regionName, out var r) ? r : Made[regionName] = new FakeRegion();
            public IRegionManager RegisterViewWithRegion(string regionName, Type viewType) => this;
            public void RequestNavigate(string regionName, string source) { }
            public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters) { }
        }

        private static (PopInputPanelViewModel, FakeRegionManager, List<string>) OpenPrompt(string typed)
        {
            var regions = new FakeRegionManager();
            var received = new List<string>();
            var vm = new PopInputPanelViewModel(regions);
            // The prompt's Action appends whatever it is handed to received, letting tests see
            // what text confirm delivered.
            var parameters = new NavigationParameters { { "inputData", new InputData { Message = "Name?", Action = received.Add } } };
            // Navigation is simulated with a null navigation service, and InputValue is set
            // afterwards so it stands for what the user typed.
            vm.OnNavigatedTo(new NavigationContext(null, parameters));
            vm.InputValue = typed;
            return (vm, regions, received);
        }

        [Fact]
        public void PopInputConfirm_HandsTypedTextToAction_AndEmptiesInputRegion()
        {
            var (vm, regions, received) = OpenPrompt("hello");
            Assert.True(vm.IsFocused);

            vm.ConfirmCommand.Execute();

            Assert.Equal(new[] { "hello" }, received);
            Assert.Equal(1, regions.Made["InputPanelRegion"].RemoveAllCalls);
        }

        [Fact]
        public void PopInputCancel_EmptiesInputRegion_WithoutCallingAction()
        {
            var (vm, regions, received) = OpenPrompt("hello");

            vm.CancelComand.Execute();

            Assert.Empty(received);
            Assert.Equal(1, regions.Made["InputPanelRegion"].RemoveAllCalls);
        }

        [Fact]
        public void PopInputConfirm_WithoutPrompt_StillEmptiesInputRegion()
        {
            var regions = new FakeRegionManager();
            var vm = new PopInputPanelViewModel(regions);
            // A null parameter set stands for navigation without any prompt.
            vm.OnNavigatedTo(new NavigationContext(null, null));

            vm.ConfirmCommand.Execute();

            Assert.Null(vm.InputData);
            Assert.False(vm.IsFocused);
            Assert.Equal(1, regions.Made["InputPanelRegion"].RemoveAllCalls);
        }

        [Fact]
        public void NotificationButton_RemovesMessageBeforeRunningItsAction()
        {
            var vm = new NotificationPanelViewModel(new EventAggregator());
            var message = new PopMessage { Caption = "c", Message = "m" };
            vm.MessageList.Add(message);
            bool? stillListed = null;

            // The command parameter is a list of the message and an action, and the action records
            // whether the message was still listed when it ran.
            vm.ExecuteButtonCommand.Execute(new List<object> { message, new Action(() => stillListed = vm.MessageList.Contains(message)) });

            Assert.False(stillListed);
            Assert.Empty(vm.MessageList);
        }
    }
}
