// Stand-in for Rg.Plugins.Popup's PopupNavigation (the package is not served here): a real popup
// stack. The headless platform shows the popups through Pushed/Popped, raised after the stack
// changes, and sends Appearing/Disappearing itself.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        static readonly List<PopupPage> stack = new List<PopupPage>();
        static readonly object gate = new object();

        public static event EventHandler<PopupPage> Pushed;
        public static event EventHandler<PopupPage> Popped;

        public static IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (gate) return stack.ToArray(); }
        }

        /// <summary>
        /// Here animate is ignored and every returned task is already complete, while the library
        /// plays the popup's animation before its task completes.
        /// </summary>
        public static Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            lock (gate)
            {
                if (stack.Contains(page))
                    throw new InvalidOperationException("The page has been pushed already.");
                stack.Add(page);
            }
            Pushed?.Invoke(null, page);
            return Task.CompletedTask;
        }

        public static Task PopAsync(bool animate = true)
        {
            PopupPage page;
            lock (gate)
            {
                if (stack.Count == 0)
                    return Task.CompletedTask;
                page = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
            }
            Popped?.Invoke(null, page);
            return Task.CompletedTask;
        }

        public static async Task PopAllAsync(bool animate = true)
        {
            while (PopupStack.Count > 0)
                await PopAsync(animate);
        }
    }
}
