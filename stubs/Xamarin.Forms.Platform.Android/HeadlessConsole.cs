// Stand-in for the Android screen and touch (there is no device here): a text console over the
// headless platform. It prints the top popup or page as lines of text and acts on one command a
// line, the way a person would on the phone. start/ gives it the terminal; tests call it directly.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class HeadlessConsole
    {
        const string Help = "commands: tap NAME|TEXT[#N], type NAME TEXT, pick NAME ITEM, date NAME YYYY-MM-DD, row [LIST] N, back, answer BUTTON, menu, quit";

        static readonly ConditionalWeakTable<ItemsView, List<(object Item, View View)>> realized = new ConditionalWeakTable<ItemsView, List<(object, View)>>();
        static readonly ConditionalWeakTable<Cell, object> cellsShown = new ConditionalWeakTable<Cell, object>();
        VisualElement focused;
        bool quit;

        /// <summary>One thing on screen: its element and x:Name, its line (null inside list rows), and for a row how to choose it.</summary>
        sealed class Item
        {
            public Element Element, List;
            public string Name, Line;
            public Action Choose;
        }

        /// <summary>Prints the screen, then reads commands until quit or the end of input, printing the screen after each.</summary>
        public void Run(TextReader input, TextWriter output)
        {
            HeadlessPlatform.WaitIdle();
            output.WriteLine(Screen());
            string line;
            while (!quit && !Closed && (line = input.ReadLine()) != null)
                if (line.Trim().Length > 0)
                    output.WriteLine(Execute(line));
        }

        /// <summary>Runs one command on the UI thread, waits until the app settles, and returns the screen (or a one-line error).</summary>
        public string Execute(string command)
        {
            string error;
            try { error = HeadlessPlatform.Invoke(() => Do(command.Trim())); }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                error = "error: " + e.Message;
            }
            if (error != null || quit || Closed)
                return error ?? (quit ? "bye" : "the app closed");
            HeadlessPlatform.WaitIdle();
            return Screen();
        }

        /// <summary>The screen as text: the top popup or page, its visible views in order, toolbar and any open alert.</summary>
        public string Screen() => HeadlessPlatform.Invoke(Render);

        /// <summary>Waits until the screen shows the text; false after timeoutMs.</summary>
        public bool WaitFor(string text, int timeoutMs)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                HeadlessPlatform.WaitIdle(100, Math.Max(0, timeoutMs - (int)clock.ElapsedMilliseconds));
                if (Screen().Contains(text, StringComparison.Ordinal))
                    return true;
                if (clock.ElapsedMilliseconds >= timeoutMs)
                    return false;
                Thread.Sleep(50);
            }
        }

        static bool Closed => HeadlessPlatform.Activity?.IsFinishing == true;

        string Do(string command)
        {
            var (verb, rest) = Split(command);
            rest = Unquote(rest);
            if (verb == "quit") { quit = true; return null; }
            if (verb == "back") { HeadlessPlatform.Activity?.OnBackPressed(); return null; }
            if (verb == "answer")
                return HeadlessPlatform.Alerts.Count == 0 ? "no alert is open"
                    : HeadlessPlatform.Answer(rest) ? null : $"the alert has no button \"{rest}\"";
            if (HeadlessPlatform.Alerts.Count > 0 && verb is "tap" or "type" or "pick" or "date" or "row" or "menu")
                return "an alert is open: answer it first";
            var items = Scan(out _);
            var (name, value) = Split(rest);
            value = Unquote(value);
            switch (verb)
            {
                case "tap": return Tap(items, rest);
                case "type":
                    return Find<InputView>(items, name, v => (v as Entry)?.Placeholder ?? (v as Editor)?.Placeholder, out var input)
                        ?? (input.IsReadOnly || !input.IsEnabled ? $"{name} is read-only" : Act(input, () => input.Text = value, false));
                case "pick":
                    var error = Find<Picker>(items, name, p => p.Title, out var picker);
                    if (error != null) return error;
                    var index = Choice(picker.Items, value);
                    // In this stub the index is set directly from the item's text, with no list
                    // dialog. On Android a dialog lists the items and the user taps one.
                    return index < 0 ? $"{name} has no single item \"{value}\"" : Act(picker, () => picker.SelectedIndex = index, true);
                case "date":
                    error = Find<DatePicker>(items, name, null, out var datePicker);
                    if (error != null) return error;
                    // The date is set directly in this stub, with no calendar dialog. On Android
                    // the user picks the date in a dialog.
                    return DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                        ? Act(datePicker, () => datePicker.Date = date, true) : "date wants YYYY-MM-DD";
                case "row":
                    var numberOnly = int.TryParse(rest, out var n);
                    var list = numberOnly ? items.FirstOrDefault(i => i.Choose != null)?.List
                        : items.FirstOrDefault(i => i.Name == name && i.Element is ListView or ItemsView)?.Element;
                    if (list == null)
                        return numberOnly ? "no list on screen" : $"no list \"{name}\" on screen";
                    var rows = items.Where(i => i.Choose != null && i.List == list).ToList();
                    if (!numberOnly) int.TryParse(value, out n);
                    if (n < 1 || n > rows.Count)
                        return $"no row {(numberOnly ? rest : value)}: the list has {rows.Count}";
                    rows[n - 1].Choose();
                    return null;
                case "menu":
                    var menu = HeadlessPlatform.VisiblePath().OfType<FlyoutPage>().FirstOrDefault();
                    if (menu == null) return "no menu on this screen";
                    menu.IsPresented = true;
                    return null;
            }
            return Help;
        }

        string Act(VisualElement view, Action change, bool dialog)
        {
            // Typing focuses the field; a picker's dialog focuses it and takes the focus away when it closes.
            if (focused != view)
            {
                focused?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                focused = view;
                view.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            }
            change();
            if (dialog)
            {
                focused = null;
                view.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            }
            return null;
        }

        static int Choice(IList<string> options, string wanted)
        {
            var exact = options.Select((o, i) => (o, i)).Where(x => string.Equals(x.o?.Trim(), wanted, StringComparison.OrdinalIgnoreCase)).ToList();
            var near = exact.Count > 0 ? exact : options.Select((o, i) => (o, i)).Where(x => x.o != null && x.o.Contains(wanted, StringComparison.OrdinalIgnoreCase)).ToList();
            return near.Count == 1 ? near[0].i : -1;
        }

        static string Find<T>(List<Item> items, string key, Func<T, string> text, out T found) where T : Element
        {
            var byName = items.Where(i => i.Element is T && i.Name == key).ToList();
            var matches = byName.Count > 0 ? byName
                : items.Where(i => i.Element is T t && text != null && string.Equals(text(t)?.Trim(), key, StringComparison.OrdinalIgnoreCase)).ToList();
            found = matches.Count == 1 ? (T)matches[0].Element : null;
            return matches.Count == 1 ? null : matches.Count == 0 ? $"no {typeof(T).Name} \"{key}\" on screen" : $"\"{key}\" is ambiguous: {matches.Count} matches";
        }

        static string Tap(List<Item> items, string key)
        {
            var hash = key.LastIndexOf('#');
            int nth = hash > 0 && int.TryParse(key.Substring(hash + 1), out var n) ? n : 0;
            if (nth > 0) key = key.Substring(0, hash);
            var byName = items.Where(i => i.Name == key).ToList();
            var matches = byName.Count > 0 ? byName : items.Where(i => string.Equals(TextOf(i.Element)?.Trim(), key, StringComparison.OrdinalIgnoreCase)).ToList();
            if (matches.Count == 0)
                return $"nothing named or reading \"{key}\" on screen";
            var actions = matches.Select(i => TapAction(i.Element)).Where(a => a.Target != null).GroupBy(a => a.Target).Select(g => g.First()).ToList();
            if (nth > 0)
                actions = nth <= actions.Count ? actions.GetRange(nth - 1, 1) : new List<(object, Action)>();
            if (actions.Count != 1)
                return actions.Count == 0 && nth > 0 ? $"no match {nth} of \"{key}\"" : actions.Count == 0 ? $"\"{key}\" is not tappable" : $"\"{key}\" is ambiguous: {actions.Count} matches";
            for (var e = actions[0].Target as Element; e != null; e = e.Parent)
                if (e is VisualElement { IsEnabled: false })
                    return $"\"{key}\" is disabled";
            actions[0].Act();
            return null;
        }

        static (object Target, Action Act) TapAction(Element element)
        {
            switch (element)
            {
                // Only Clicked is raised. A touch on an Android button also raises Pressed and
                // Released around it, which never happens here.
                case Button button: return (button, button.SendClicked);
                case ImageButton imageButton: return (imageButton, imageButton.SendClicked);
                case MenuItem item: return (item, ((IMenuItemController)item).Activate);
                case Switch toggle: return (toggle, () => toggle.IsToggled = !toggle.IsToggled);
                case CheckBox box: return (box, () => box.IsChecked = !box.IsChecked);
            }
            for (var e = element; e != null && !(e is Page); e = e.Parent)
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                    return (view, () => tap.SendTapped(view));
            return (null, null);
        }

        static string Unquote(string text) =>
            text.Length >= 2 && text[0] == '"' && text[^1] == '"' && text.IndexOf('"', 1) == text.Length - 1 ? text[1..^1] : text;

        static (string, string) Split(string text)
        {
            text = text?.Trim() ?? "";
            if (text.StartsWith("\""))
            {
                int close = text.IndexOf('"', 1);
                if (close > 0)
                    return (text.Substring(1, close - 1), text.Substring(close + 1).Trim());
            }
            int space = text.IndexOf(' ');
            return space < 0 ? (text, "") : (text.Substring(0, space), text.Substring(space + 1).Trim());
        }

        static Page Top => (Page)PopupNavigation.PopupStack.LastOrDefault() ?? HeadlessPlatform.VisiblePath().LastOrDefault();

        List<Item> Scan(out Page top)
        {
            top = Top;
            var items = new List<Item>();
            if (top == null)
                return items;
            var names = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);
            var pages = top is PopupPage ? new List<Page> { top } : HeadlessPlatform.VisiblePath();
            foreach (var page in pages)
                for (var type = page.GetType(); type.Assembly != typeof(Page).Assembly; type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (typeof(Element).IsAssignableFrom(field.FieldType) && !field.Name.Contains('<') && field.GetValue(page) is Element e)
                            names.TryAdd(e, field.Name);
            Walk(top, names, items, null);
            foreach (var toolbarItem in pages.SelectMany(p => p.ToolbarItems))
                items.Add(new Item { Element = toolbarItem, Name = Name(toolbarItem, names) });
            return items;
        }

        static string Name(Element e, Dictionary<object, string> names) => e.StyleId ?? names.GetValueOrDefault(e);

        void Walk(Element element, Dictionary<object, string> names, List<Item> items, Element row)
        {
            if (element is VisualElement visual)
            {
                // A hidden date picker or picker that was given the focus has its dialog open; a fully transparent view is not seen.
                if ((!visual.IsVisible || visual.Opacity == 0) && !(visual.IsFocused && visual is DatePicker or Picker))
                    return;
                if (!visual.IsPlatformEnabled)
                    HeadlessPlatform.Enable(visual);
            }
            var name = Name(element, names);
            items.Add(new Item { Element = element, Name = name, Line = row == null ? Describe(element, name) : null });
            if (element is ListView listView)
                ListRows(listView, names, items);
            else if (element is ItemsView itemsView)
                ItemRows(itemsView, names, items);
            else
                foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                    Walk(child, names, items, row);
        }

        void Row(Element list, Element content, Action choose, List<Item> items, Dictionary<object, string> names, string fallback)
        {
            var start = items.Count;
            var rowItem = new Item { Element = content, List = list, Choose = choose };
            items.Add(rowItem);
            if (content != null)
                Walk(content, names, items, content);
            // In a row an icon can be its state (a tick, a flag): it reads as [its file].
            var texts = items.Skip(start + 1).Select(i => i.Element is Image { Source: FileImageSource { File: not null } icon } ? "[" + icon.File + "]" : TextOf(i.Element))
                .Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
            rowItem.Line = $"  row {items.Count(i => i.Choose != null && i.List == list)}: " + (texts.Count > 0 ? string.Join(" | ", texts) : fallback);
        }

        void ListRows(ListView listView, Dictionary<object, string> names, List<Item> items)
        {
            var controller = (IListViewController)listView;
            void Cell(Cell cell, Action choose)
            {
                if (!cellsShown.TryGetValue(cell, out _))
                {
                    cellsShown.Add(cell, null);
                    // CellAppearing is sent once per cell, the first time a scan reaches it,
                    // whether or not the row would be on screen, and CellDisappearing is never
                    // sent. On Android these follow the rows as they scroll in and out of view.
                    controller.SendCellAppearing(cell);
                }
                Row(listView, cell, choose, items, names, cell.BindingContext?.ToString());
            }
            var templated = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
            for (int g = 0; g < templated.Count; g++)
            {
                if (!listView.IsGroupingEnabled)
                {
                    var cell = templated[g];
                    int index = g;
                    Cell(cell, () => controller.NotifyRowTapped(index, cell));
                    continue;
                }
                var group = templated.GetGroup(g);
                var header = string.Join(" | ", Texts(group.HeaderContent));
                if (header.Length > 0)
                    items.Add(new Item { Element = group.HeaderContent, Line = "  group: " + header });
                if (group.HeaderContent != null)
                    foreach (var child in ((IElementController)group.HeaderContent).LogicalChildren.ToList())
                        Walk(child, names, items, group.HeaderContent);
                for (int j = 0; j < group.Count; j++)
                {
                    var cell = group[j];
                    int groupIndex = g, inGroup = j;
                    Cell(cell, () => controller.NotifyRowTapped(groupIndex, inGroup, cell));
                }
            }
        }

        void ItemRows(ItemsView view, Dictionary<object, string> names, List<Item> items)
        {
            var source = view.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (source.Count == 0 && view.EmptyView != null)
            {
                if (view.EmptyView is View empty) Walk(empty, names, items, null);
                else items.Add(new Item { Element = view, Line = "  " + view.EmptyView });
            }
            // As a carousel's renderer does: its current item is the one at its position.
            if (view is CarouselView shownCarousel && shownCarousel.Position >= 0 && shownCarousel.Position < source.Count && !Equals(shownCarousel.CurrentItem, source[shownCarousel.Position]))
                shownCarousel.CurrentItem = source[shownCarousel.Position];
            var cache = realized.GetOrCreateValue(view);
            for (int i = 0; i < source.Count; i++)
            {
                var item = source[i];
                if (i < cache.Count && !ReferenceEquals(cache[i].Item, item))
                {
                    if (cache[i].View != null) view.RemoveLogicalChild(cache[i].View);
                    cache.RemoveAt(i);
                }
                if (i >= cache.Count || !ReferenceEquals(cache[i].Item, item))
                {
                    var template = view.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, view) : view.ItemTemplate;
                    // Each item gets its view, made once and kept as a logical child while the
                    // item stays at its index. Android's CollectionView makes views only for the
                    // items scrolled into view and recycles them.
                    var content = template?.CreateContent() as View;
                    if (content != null)
                    {
                        content.BindingContext = item;
                        view.AddLogicalChild(content);
                    }
                    cache.Insert(i, (item, content));
                }
                // A carousel shows one item: the one at its position.
                if (view is CarouselView carousel && i != carousel.Position)
                    continue;
                var row = cache[i].View;
                Action choose = view is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None
                    ? () => selectable.SelectedItem = item
                    : () => TapAction(FirstTappable(row)).Act?.Invoke();
                Row(view, row, choose, items, names, item?.ToString());
            }
            cache.RemoveRange(source.Count, cache.Count - source.Count);
        }

        static Element FirstTappable(Element e) =>
            e == null ? null : e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? e
            : ((IElementController)e).LogicalChildren.Select(FirstTappable).FirstOrDefault(x => x != null);

        static IEnumerable<string> Texts(Element e)
        {
            if (e == null || e is VisualElement { IsVisible: false })
                yield break;
            var text = TextOf(e);
            if (!string.IsNullOrWhiteSpace(text))
                yield return text;
            foreach (var child in ((IElementController)e).LogicalChildren)
                foreach (var t in Texts(child))
                    yield return t;
        }

        static string TextOf(Element e) => e switch
        {
            Label label => label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text,
            Button button => button.Text?.Replace("\n", " "),
            InputView input => input.Text,
            MenuItem item => item.Text ?? (item.IconImageSource is FileImageSource icon ? "[" + icon.File + "]" : null),
            TextCell cell => string.IsNullOrEmpty(cell.Detail) ? cell.Text : cell.Text + " | " + cell.Detail,
            SwitchCell cell => cell.Text,
            WebView web => web.Source is HtmlWebViewSource html ? PageText(html.Html)
                : HeadlessPlatform.WebPages.TryGetValue(web, out var page) ? PageText(page) : (web.Source as UrlWebViewSource)?.Url,
            View view when view.GetType().GetProperty("Source")?.GetValue(view) is UriImageSource uri => "[" + uri.Uri + "]",
            EntryCell cell => cell.Label + " " + cell.Text,
            // A tappable image or icon with no text reads as the image it shows, else (an SVG tile, say) as its type.
            View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && !((IElementController)view).LogicalChildren.SelectMany(Texts).Any()
                => "[" + (ImageOf(view) ?? view.GetType().Name) + "]",
            _ => null,
        };

        static string ImageOf(Element e) => e.GetType().GetProperty("Source")?.GetValue(e) switch
        {
            FileImageSource file => file.File,
            UriImageSource uri => uri.Uri?.Segments.Last(),
            _ => ((IElementController)e).LogicalChildren.Select(ImageOf).FirstOrDefault(i => i != null),
        };

        /// <summary>The text a web page shows: its body without tags, entities decoded, spaces collapsed.</summary>
        static string PageText(string html)
        {
            if (html == null) return null;
            html = System.Text.RegularExpressions.Regex.Replace(html, @"<(head|style|script)[^>]*>.*?</\1>", " ", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            html = System.Text.RegularExpressions.Regex.Replace(html, "</?[A-Za-z!][^>]*>", " ");
            return System.Text.RegularExpressions.Regex.Replace(System.Net.WebUtility.HtmlDecode(html), @"\s+", " ").Trim();
        }

        static string Describe(Element e, string name)
        {
            string Line(string kind, string value) => kind + (name != null ? " " + name : "") + ": " + value;
            string Field(string text, string placeholder, bool password) =>
                string.IsNullOrEmpty(text) ? "[" + placeholder + "]" : password ? new string('*', text.Length) : text;
            switch (e)
            {
                case Label label:
                    var text = TextOf(label);
                    return string.IsNullOrWhiteSpace(text) ? null : Line("Label", text);
                case Entry entry: return Line("Entry", Field(entry.Text, entry.Placeholder, entry.IsPassword));
                case Editor editor: return Line("Editor", Field(editor.Text, editor.Placeholder, false));
                case Button button: return Line("Button", TextOf(button) + (button.IsEnabled ? "" : " (disabled)"));
                case ImageButton imageButton: return Line("ImageButton", (imageButton.Source as FileImageSource)?.File);
                case Picker picker:
                    var chosen = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "[" + picker.Title + "]";
                    return Line("Picker", chosen + " {" + string.Join(" | ", picker.Items) + "}");
                case WebView web when web.Source != null: return Line("Web", TextOf(web));
                case DatePicker datePicker: return Line("DatePicker", datePicker.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                case Switch toggle: return Line("Switch", toggle.IsToggled ? "on" : "off");
                case CheckBox box: return Line("CheckBox", box.IsChecked ? "on" : "off");
                case ListView _:
                case ItemsView _: return Line("List", "").TrimEnd();
                case View view when view.GetType().GetProperty("Uri")?.GetValue(view) is string uri && uri.Length > 0:
                    return Line("Document", uri); // a document viewer (PdfView): the file it shows
                case View view when TextOf(view) is string image && image.StartsWith("[http"):
                    return Line("Image", image);
                case View view when name != null && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    return Line("Tappable", view.GetType().Name);
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && TextOf(view) is string icon:
                    return Line("Tappable", icon);
            }
            return null;
        }

        string Render()
        {
            var items = Scan(out var page);
            if (page == null)
                return "(no page)";
            var screen = new StringBuilder();
            screen.AppendLine($"== {(page is PopupPage ? "Popup " : "")}{page.GetType().Name}{(string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title)} ==");
            foreach (var item in items.Where(i => i.Line != null))
                screen.AppendLine(item.Line);
            var toolbar = items.Where(i => i.Element is ToolbarItem).Select(i => TextOf(i.Element)).ToList();
            if (toolbar.Count > 0)
                screen.AppendLine("Toolbar: " + string.Join(" | ", toolbar));
            switch (HeadlessPlatform.Alerts.LastOrDefault())
            {
                case AlertArguments alert:
                    screen.AppendLine($"Alert: {alert.Title}: {alert.Message} " + string.Join(" ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => "[" + b + "]")));
                    break;
                case ActionSheetArguments sheet:
                    screen.AppendLine($"Choose: {sheet.Title} " + string.Join(" ", sheet.Buttons.Append(sheet.Destruction).Append(sheet.Cancel).Where(b => b != null).Select(b => "[" + b + "]")));
                    break;
            }
            return screen.ToString().TrimEnd();
        }
    }
}
