// The phone's screen as text, and the touches a person makes on it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Sharpnado.HorizontalListView.RenderedViews;
using Xamarin.Forms;

namespace PhoneHost
{
    /// <summary>
    /// One thing shown on the screen: a Label, Entry, Editor, Picker, Switch, CheckBox, Button, a view that
    /// takes taps, a toolbar item or a list row.
    /// </summary>
    public class ScreenItem
    {
        public string sKind;
        public string sName;
        public string sText;
        public Element element;

        #region Rows
        /// <summary>
        /// The row this item sits in (null outside lists).
        /// </summary>
        public ScreenItem itemRow;
        public View viewList;
        public object objRowItem;
        public Cell cell;
        public int iGroup = -1;
        public int iIndex;
        #endregion

        public override string ToString()
        {
            return sKind + " " + (sName ?? "-") + ": " + sText;
        }
    }

    /// <summary>
    /// Reads the page on the screen (the top popup, else the top modal, else the current page, down to the
    /// current tab) and acts on it as touches would.
    /// </summary>
    public static class Screen
    {
        #region Reading the screen
        /// <summary>
        /// The page on top: the top popup, else the current page of the top modal or MainPage.
        /// </summary>
        public static Page TopPage()
        {
            return StandIns.Popups().LastOrDefault() ?? Phone.PagePath().LastOrDefault();
        }

        /// <summary>
        /// What the top page shows, in order.
        /// </summary>
        public static List<ScreenItem> Items()
        {
            Phone.Refresh();
            List<ScreenItem> listItems = new List<ScreenItem>();
            Page page = TopPage();
            if (page == null)
            {
                return listItems;
            }
            if (!StandIns.Popups().Contains(page))
            {
                foreach (ToolbarItem toolbarItem in Phone.PagePath().SelectMany(p => p.ToolbarItems))
                {
                    listItems.Add(new ScreenItem { sKind = "Toolbar", sName = toolbarItem.StyleId, sText = toolbarItem.Text, element = toolbarItem });
                }
            }
            Walk(page, listItems, null);
            return listItems;
        }

        /// <summary>
        /// The screen as text: the page's title, the tabs, then one line an item.
        /// </summary>
        public static string Show()
        {
            StringBuilder sb = new StringBuilder();
            Page page = TopPage();
            if (page == null)
            {
                return "(no app on the screen)";
            }
            List<ScreenItem> listItems = Items();
            string sWhere = StandIns.Popups().Contains(page) ? "popup" : (Phone.App.MainPage.Navigation.ModalStack.Count > 0 ? "modal" : "page");
            sb.AppendLine("[" + sWhere + "] " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : " \"" + page.Title + "\""));
            Page multiPage = Phone.PagePath().LastOrDefault(p => p is TabbedPage || p is CarouselPage);
            if (multiPage != null && sWhere != "popup")
            {
                List<Page> listTabs = Tabs(multiPage);
                sb.AppendLine("tabs: " + string.Join(" | ", listTabs.Select((p, i) => i + (p == Phone.ChildPage(multiPage) ? "*" : "") + " " + p.Title)));
            }
            foreach (string sDialog in StandIns.OpenDialogs())
            {
                sb.AppendLine("dialog: " + sDialog);
            }
            if (pickerOpen != null)
            {
                sb.AppendLine("dialog: " + PickerList(pickerOpen));
            }
            foreach (ScreenItem item in listItems)
            {
                if (item.itemRow != null && (item.sKind == "Label" || item.sKind == "Tap"))
                {
                    continue;
                }
                sb.AppendLine((item.itemRow != null ? "    " : "  ") + item);
            }
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Text of a label, with its spans when it has formatted text.
        /// </summary>
        public static string LabelText(Label label)
        {
            if (label.FormattedText != null)
            {
                return string.Concat(label.FormattedText.Spans.Select(span => span.Text));
            }
            return label.Text ?? "";
        }

        private static void Walk(Element element, List<ScreenItem> listItems, ScreenItem itemRow)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            // XamlC sets StyleId to the x:Name.
            string sName = string.IsNullOrEmpty(element.StyleId) ? null : element.StyleId;
            ScreenItem item = new ScreenItem { sName = sName, element = element, itemRow = itemRow };
            switch (element)
            {
                case Label label:
                    item.sKind = "Label";
                    item.sText = LabelText(label);
                    break;
                case Button button:
                    item.sKind = "Button";
                    item.sText = button.Text;
                    break;
                case ImageButton imageButton:
                    // What the phone shows is the image: its file names it.
                    item.sKind = "Button";
                    item.sText = (imageButton.Source as FileImageSource)?.File ?? "";
                    break;
                case Entry entry:
                    item.sKind = "Entry";
                    item.sText = string.IsNullOrEmpty(entry.Text) ? "[" + entry.Placeholder + "]" : entry.Text;
                    break;
                case Editor editor:
                    item.sKind = "Editor";
                    item.sText = string.IsNullOrEmpty(editor.Text) ? "[" + editor.Placeholder + "]" : editor.Text;
                    break;
                case SearchBar searchBar:
                    item.sKind = "SearchBar";
                    item.sText = string.IsNullOrEmpty(searchBar.Text) ? "[" + searchBar.Placeholder + "]" : searchBar.Text;
                    break;
                case Picker picker:
                    item.sKind = "Picker";
                    item.sText = (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "[" + picker.Title + "]")
                        + " (" + string.Join(", ", picker.Items) + ")";
                    break;
                case DatePicker datePicker:
                    item.sKind = "DatePicker";
                    item.sText = datePicker.Date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case TimePicker timePicker:
                    item.sKind = "TimePicker";
                    item.sText = timePicker.Time.ToString("hh\\:mm", System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case Switch switchView:
                    item.sKind = "Switch";
                    item.sText = switchView.IsToggled ? "on" : "off";
                    break;
                case CheckBox checkBox:
                    item.sKind = "CheckBox";
                    item.sText = checkBox.IsChecked ? "checked" : "unchecked";
                    break;
                case WebView webView:
                    item.sKind = "WebView";
                    item.sText = WebViewText(webView);
                    break;
                case ListView listView:
                    WalkListView(listView, sName, listItems);
                    return;
                case ItemsView itemsView:
                    WalkItemsView(itemsView, sName, listItems);
                    return;
                default:
                    if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                    {
                        item.sKind = "Tap";
                        item.sText = "";
                    }
                    break;
            }
            if (item.sKind != null)
            {
                listItems.Add(item);
            }
            foreach (Element child in ((IElementController)element).LogicalChildren.ToList())
            {
                Walk(child, listItems, itemRow);
            }
        }

        /// <summary>
        /// What a web view shows, as text: its HTML without the tags, a line for each block or table row (the cells
        /// of a row side by side, a floated part apart); else its address.
        /// </summary>
        public static string WebViewText(WebView webView)
        {
            if (!(webView.Source is HtmlWebViewSource source))
            {
                return (webView.Source as UrlWebViewSource)?.Url ?? "";
            }
            RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
            string sHtml = Regex.Replace(source.Html ?? "", @"<(head|style|script)\b.*?</\1\s*>|<!--.*?-->", "", options);
            sHtml = Regex.Replace(sHtml, @"</t[dh]\s*>", " | ", options);
            sHtml = Regex.Replace(sHtml, @"<\w+[^>]*float\s*:[^>]*>", " ", options);
            sHtml = Regex.Replace(sHtml, @"<br\s*/?>|</?(p|div|tr|table|h[1-6]|li|ul|ol|body)\b[^>]*>", "\n", options);
            sHtml = System.Net.WebUtility.HtmlDecode(Regex.Replace(sHtml, "<[^>]*>", ""));
            return string.Join(Environment.NewLine, sHtml.Split('\n').Select(sLine => Regex.Replace(sLine, @"\s+", " ").Trim().TrimEnd('|').TrimEnd())
                .Where(sLine => sLine.Length > 0));
        }

        private static void WalkListView(ListView listView, string sName, List<ScreenItem> listItems)
        {
            int iRow = 0;
            if (listView.IsGroupingEnabled)
            {
                for (int iGroup = 0; iGroup < listView.TemplatedItems.Count; iGroup++)
                {
                    ITemplatedItemsList<Cell> group = ((ITemplatedItemsList<Cell>)listView.TemplatedItems).GetGroup(iGroup);
                    for (int i = 0; i < group.Count; i++)
                    {
                        AddRow(listItems, new ScreenItem { viewList = listView, cell = group[i], objRowItem = group[i].BindingContext, iGroup = iGroup, iIndex = i }, sName, iRow++);
                    }
                }
            }
            else
            {
                for (int i = 0; i < listView.TemplatedItems.Count; i++)
                {
                    AddRow(listItems, new ScreenItem { viewList = listView, cell = listView.TemplatedItems[i], objRowItem = listView.TemplatedItems[i].BindingContext, iIndex = i }, sName, iRow++);
                }
            }
        }

        private static void WalkItemsView(ItemsView itemsView, string sName, List<ScreenItem> listItems)
        {
            if (itemsView.ItemsSource == null)
            {
                return;
            }
            int i = 0;
            foreach (object objItem in itemsView.ItemsSource)
            {
                View view = null;
                DataTemplate template = itemsView.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(objItem, itemsView) : itemsView.ItemTemplate;
                if (template != null)
                {
                    view = template.CreateContent() as View;
                }
                if (view != null)
                {
                    view.BindingContext = objItem;
                    view.Parent = itemsView;
                }
                AddRow(listItems, new ScreenItem { viewList = itemsView, element = view, objRowItem = objItem, iIndex = i }, sName, i);
                i++;
            }
        }

        /// <summary>
        /// A row: its text is the text of its labels (or of the cell, or the item's ToString); what it holds is
        /// listed under it.
        /// </summary>
        private static void AddRow(List<ScreenItem> listItems, ScreenItem itemRow, string sListName, int iRow)
        {
            itemRow.sKind = "Row";
            itemRow.sName = (sListName ?? "list") + "[" + iRow + "]";
            listItems.Add(itemRow);
            List<ScreenItem> listInside = new List<ScreenItem>();
            List<string> listTexts = new List<string>();
            switch (itemRow.cell)
            {
                case TextCell textCell:
                    listTexts.Add(textCell.Text);
                    listTexts.Add(textCell.Detail);
                    break;
                case SwitchCell switchCell:
                    listTexts.Add(switchCell.Text);
                    listTexts.Add(switchCell.On ? "on" : "off");
                    break;
                case EntryCell entryCell:
                    listTexts.Add(entryCell.Label);
                    listTexts.Add(entryCell.Text);
                    break;
                case ViewCell viewCell:
                    itemRow.element = viewCell.View;
                    break;
            }
            if (itemRow.element != null)
            {
                Walk(itemRow.element, listInside, itemRow);
                listTexts.AddRange(listInside.Where(item => item.sKind == "Label").Select(item => item.sText));
            }
            listTexts.RemoveAll(string.IsNullOrEmpty);
            itemRow.sText = listTexts.Count > 0 ? string.Join(" | ", listTexts) : itemRow.objRowItem?.ToString();
            listItems.AddRange(listInside);
        }

        private static List<Page> Tabs(Page multiPage)
        {
            if (multiPage is TabbedPage tabbedPage)
            {
                return tabbedPage.Children.ToList();
            }
            return ((CarouselPage)multiPage).Children.Cast<Page>().ToList();
        }
        #endregion

        #region Finding
        /// <summary>
        /// The item with that name, else that text (exact, then ignoring case, then with its line breaks as spaces), among those
        /// bFits takes; "TEXT#N" the N-th of that name or text.
        /// </summary>
        public static ScreenItem Find(string sNameOrText, Func<ScreenItem, bool> bFits)
        {
            List<ScreenItem> listItems = Items().Where(bFits).ToList();
            // "TEXT#N": the N-th item of that name or text (text may be empty; "-" is no name), for a picture, caption or
            // unnamed view shown more than once.
            int iHash = sNameOrText.LastIndexOf('#');
            if (iHash >= 0 && int.TryParse(sNameOrText.Substring(iHash + 1), out int iNth) && iNth >= 1)
            {
                string sBase = sNameOrText.Substring(0, iHash);
                return listItems.Where(item => (item.sName ?? "-") == sBase || (item.sText ?? "") == sBase).Skip(iNth - 1).FirstOrDefault();
            }
            return listItems.FirstOrDefault(item => item.sName == sNameOrText)
                ?? listItems.FirstOrDefault(item => item.sText == sNameOrText)
                ?? listItems.FirstOrDefault(item => string.Equals(item.sText, sNameOrText, StringComparison.OrdinalIgnoreCase))
                ?? listItems.FirstOrDefault(item => string.Equals(item.sName, sNameOrText, StringComparison.OrdinalIgnoreCase))
                ?? listItems.FirstOrDefault(item => item.sText != null && string.Join(" ", item.sText.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)) == sNameOrText);
        }

        private static ScreenItem FindOrThrow(string sNameOrText, string sWhat, Func<ScreenItem, bool> bFits)
        {
            ScreenItem item = Find(sNameOrText, bFits);
            if (item == null)
            {
                throw new ArgumentException("no " + sWhat + " \"" + sNameOrText + "\" on the screen");
            }
            return item;
        }
        #endregion

        #region Touches
        /// <summary>
        /// Taps a button, toolbar item, list row, or a view that takes taps (found by name or text).
        /// </summary>
        public static void Tap(string sNameOrText)
        {
            ScreenItem item = FindOrThrow(sNameOrText, "button, row or tappable view", it =>
                it.sKind == "Button" || it.sKind == "Toolbar" || it.sKind == "Row" || it.itemRow != null || TapTarget(it.element) != null);
            if (item.element is VisualElement visual && !visual.IsEnabled)
            {
                throw new InvalidOperationException(item + " is disabled");
            }
            switch (item.element)
            {
                case IButtonController button:
                    // A finger down and up, then the click, as the renderer reports a touch.
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                    return;
                case ToolbarItem toolbarItem:
                    ((IMenuItemController)toolbarItem).Activate();
                    return;
            }
            View viewTapped = TapTarget(item.element);
            if (viewTapped != null)
            {
                foreach (TapGestureRecognizer recognizer in viewTapped.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                {
                    recognizer.SendTapped(viewTapped);
                }
                return;
            }
            TapRow(item.sKind == "Row" ? item : item.itemRow);
        }

        /// <summary>
        /// A finger held on a button or picture button (found by name or text): pressed, the main thread runs iMs
        /// milliseconds, released, then the click, as the renderer reports a long touch.
        /// </summary>
        public static void Hold(string sNameOrText, int iMs)
        {
            ScreenItem item = FindOrThrow(sNameOrText, "button", it => it.element is IButtonController);
            if (!((VisualElement)item.element).IsEnabled)
            {
                throw new InvalidOperationException(item + " is disabled");
            }
            IButtonController button = (IButtonController)item.element;
            button.SendPressed();
            Phone.Pump(iMs);
            button.SendReleased();
            button.SendClicked();
        }

        /// <summary>
        /// The view that takes a tap on this element: itself or the nearest view around it with a tap recognizer
        /// (within its page, or its row).
        /// </summary>
        private static View TapTarget(Element element)
        {
            for (Element e = element; e != null && !(e is Page) && !(e is ListView) && !(e is ItemsView); e = e.Parent)
            {
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                {
                    return view;
                }
            }
            return null;
        }

        private static void TapRow(ScreenItem itemRow)
        {
            if (itemRow.viewList is ListView listView)
            {
                if (itemRow.iGroup >= 0)
                {
                    listView.NotifyRowTapped(itemRow.iGroup, itemRow.iIndex, itemRow.cell);
                }
                else
                {
                    listView.NotifyRowTapped(itemRow.iIndex, itemRow.cell);
                }
                return;
            }
            if (itemRow.viewList is SelectableItemsView selectable)
            {
                if (selectable.SelectionMode == SelectionMode.Single)
                {
                    selectable.SelectedItem = itemRow.objRowItem;
                }
                else if (selectable.SelectionMode == SelectionMode.Multiple)
                {
                    List<object> listSelected = selectable.SelectedItems.ToList();
                    if (!listSelected.Remove(itemRow.objRowItem))
                    {
                        listSelected.Add(itemRow.objRowItem);
                    }
                    selectable.SelectedItems = listSelected;
                }
            }
        }

        /// <summary>
        /// Types into an Entry, Editor or SearchBar (by its name or text, else the first one after the label with that
        /// text): its text becomes sText, then Completed (the keyboard's done key; a search bar's search key). A
        /// DatePicker takes a date (yyyy-MM-dd), a TimePicker a time (HH:mm), as chosen in their dialogs.
        /// </summary>
        public static void Type(string sName, string sText)
        {
            Func<ScreenItem, bool> bTakesText = it => it.element is Entry || it.element is Editor || it.element is SearchBar || it.element is DatePicker || it.element is TimePicker;
            List<ScreenItem> listItems = Items();
            int iLabel = listItems.FindIndex(it => it.sKind == "Label" && string.Equals(it.sText, sName, StringComparison.OrdinalIgnoreCase));
            ScreenItem item = Find(sName, bTakesText)
                ?? listItems.Skip(iLabel + 1).FirstOrDefault(it => iLabel >= 0 && bTakesText(it))
                ?? FindOrThrow(sName, "entry, editor, date or time picker", bTakesText);
            if (item.element is DatePicker datePicker)
            {
                datePicker.Date = DateTime.Parse(sText, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (item.element is TimePicker timePicker)
            {
                timePicker.Time = TimeSpan.Parse(sText, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (item.element is Entry entry)
            {
                entry.Text = sText;
                entry.SendCompleted();
            }
            else if (item.element is SearchBar searchBar)
            {
                searchBar.Text = sText;
                ((ISearchBarController)searchBar).OnSearchButtonPressed();
            }
            else
            {
                Editor editor = (Editor)item.element;
                editor.Text = sText;
                editor.SendCompleted();
            }
        }

        /// <summary>
        /// Picks an entry of a Picker by its index or its text: of the list a picker opened (by its name or title),
        /// else of a picker on the screen.
        /// </summary>
        public static void Pick(string sName, string sIndexOrText)
        {
            bool bOpenList = pickerOpen != null && (string.Equals(sName, pickerOpen.StyleId, StringComparison.OrdinalIgnoreCase)
                || string.Equals(sName, pickerOpen.Title, StringComparison.OrdinalIgnoreCase));
            Picker picker = bOpenList ? pickerOpen : (Picker)FindOrThrow(sName, "picker", it => it.element is Picker).element;
            int iIndex = picker.Items.IndexOf(sIndexOrText);
            if (iIndex < 0 && !int.TryParse(sIndexOrText, out iIndex))
            {
                iIndex = picker.Items.ToList().FindIndex(s => string.Equals(s, sIndexOrText, StringComparison.OrdinalIgnoreCase));
            }
            if (iIndex < 0 || iIndex >= picker.Items.Count)
            {
                throw new ArgumentException("the picker has no \"" + sIndexOrText + "\" (" + string.Join(", ", picker.Items) + ")");
            }
            picker.SelectedIndex = iIndex;
            if (bOpenList)
            {
                picker.Unfocus();
            }
        }

        #region The picker's list
        /// <summary>
        /// The picker whose list is open: one that asked for focus (Focus()), as a phone then shows its entries in a
        /// dialog, until pick answers it or back closes it.
        /// </summary>
        private static Picker pickerOpen;

        /// <summary>
        /// A picker asks for focus (its list opens, and is printed) or gives it up (its list closes), as the renderer
        /// answers VisualElement.FocusChangeRequested.
        /// </summary>
        public static void OnPickerFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            Picker picker = (Picker)sender;
            e.Result = true;
            picker.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, e.Focus);
            pickerOpen = e.Focus ? picker : (pickerOpen == picker ? null : pickerOpen);
            if (e.Focus)
            {
                Phone.Log.WriteLine(PickerList(picker));
            }
        }

        /// <summary>
        /// For a test that starts afresh: no list open.
        /// </summary>
        public static void ClosePickerList()
        {
            pickerOpen = null;
        }

        private static string PickerList(Picker picker)
        {
            return "[picker " + (string.IsNullOrEmpty(picker.StyleId) ? "-" : picker.StyleId) + "] " + picker.Title + ": " + string.Join(", ", picker.Items) + " (Cancel)";
        }
        #endregion

        /// <summary>
        /// Turns a Switch or CheckBox over.
        /// </summary>
        public static void Toggle(string sName)
        {
            ScreenItem item = FindOrThrow(sName, "switch or check box", it => it.element is Switch || it.element is CheckBox);
            if (item.element is Switch switchView)
            {
                switchView.IsToggled = !switchView.IsToggled;
            }
            else
            {
                CheckBox checkBox = (CheckBox)item.element;
                checkBox.IsChecked = !checkBox.IsChecked;
            }
        }

        /// <summary>
        /// A finger drawing one stroke (X,Y points in the pad's units) on a signature pad of the top page: the one
        /// named, else the first. The pad takes it through its AddStroke, as from the phone's touch layer.
        /// </summary>
        public static void Draw(string[] asArgs)
        {
            string sName = asArgs.Length > 0 && !asArgs[0].Contains(',') ? asArgs[0] : null;
            List<Point> listPoints = asArgs.Skip(sName == null ? 0 : 1).Select(s => s.Split(','))
                .Select(a => new Point(double.Parse(a[0], System.Globalization.CultureInfo.InvariantCulture), double.Parse(a[1], System.Globalization.CultureInfo.InvariantCulture))).ToList();
            Element pad = TopPage()?.Descendants().FirstOrDefault(e => e.GetType().GetMethod("AddStroke") != null && (sName == null || e.StyleId == sName));
            if (pad == null || listPoints.Count == 0)
            {
                throw new ArgumentException("draw [NAME] X,Y X,Y ...: no signature pad" + (sName == null ? "" : " \"" + sName + "\"") + " on the screen, or no points");
            }
            pad.GetType().GetMethod("AddStroke").Invoke(pad, new object[] { listPoints });
        }

        /// <summary>
        /// A finger dragging a row of a list that takes drag and drop (the one named, else the first on the top page)
        /// onto another: the item of the row showing the first text moves to the place of the item of the row showing
        /// the second, in the list's items source, as the renderer's drag and drop does.
        /// </summary>
        public static void Drag(string[] asArgs)
        {
            string sName = asArgs.Length == 3 ? asArgs[0] : null;
            HorizontalListView list = TopPage()?.Descendants().OfType<HorizontalListView>()
                .FirstOrDefault(l => l.IsVisible && l.EnableDragAndDrop && (sName == null || l.StyleId == sName));
            if (asArgs.Length < 2 || asArgs.Length > 3 || !(list?.ItemsSource is System.Collections.IList listItems))
            {
                throw new ArgumentException("drag [NAME] TEXT TEXT: no list that takes drag and drop" + (sName == null ? "" : " \"" + sName + "\"") + " on the screen");
            }
            int iFrom = DragRow(list, listItems, asArgs[asArgs.Length - 2]);
            int iTo = DragRow(list, listItems, asArgs[asArgs.Length - 1]);
            object objItem = listItems[iFrom];
            listItems.RemoveAt(iFrom);
            listItems.Insert(iTo, objItem);
        }

        /// <summary>
        /// The index in the items source of the row with a label of that text.
        /// </summary>
        private static int DragRow(View list, System.Collections.IList listItems, string sText)
        {
            Label label = list.Descendants().OfType<Label>().FirstOrDefault(l => string.Equals(LabelText(l), sText, StringComparison.OrdinalIgnoreCase));
            int iRow = label == null ? -1 : listItems.IndexOf(label.BindingContext);
            if (iRow < 0)
            {
                throw new ArgumentException("no row \"" + sText + "\" in the list");
            }
            return iRow;
        }

        /// <summary>
        /// Goes to a tab (or carousel page) of the innermost tabbed page on the screen, by index or title.
        /// </summary>
        public static void Tab(string sIndexOrTitle)
        {
            Page multiPage = Phone.PagePath().LastOrDefault(p => p is TabbedPage || p is CarouselPage);
            if (multiPage == null)
            {
                throw new InvalidOperationException("no tabs on the screen");
            }
            List<Page> listTabs = Tabs(multiPage);
            int iIndex = listTabs.FindIndex(p => string.Equals(p.Title, sIndexOrTitle, StringComparison.OrdinalIgnoreCase));
            if (iIndex < 0 && (!int.TryParse(sIndexOrTitle, out iIndex) || iIndex < 0 || iIndex >= listTabs.Count))
            {
                throw new ArgumentException("no tab \"" + sIndexOrTitle + "\" (" + listTabs.Count + " tabs)");
            }
            if (multiPage is TabbedPage tabbedPage)
            {
                tabbedPage.CurrentPage = listTabs[iIndex];
            }
            else
            {
                ((CarouselPage)multiPage).CurrentPage = (ContentPage)listTabs[iIndex];
            }
        }

        /// <summary>
        /// The phone's back button: a picker's open list first, then the top popup, else the top modal, else the
        /// navigation stack; on the first page the app goes to the background (OnSleep). Answers what it did.
        /// </summary>
        public static string Back()
        {
            if (pickerOpen != null)
            {
                pickerOpen.Unfocus();
                return "back: the picker's list";
            }
            Page popup = StandIns.Popups().LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed())
                {
                    StandIns.PopPopup();
                }
                return "back: popup";
            }
            INavigation navigation = Phone.App.MainPage.Navigation;
            if (navigation.ModalStack.Count > 0)
            {
                Page modal = navigation.ModalStack[navigation.ModalStack.Count - 1];
                if (!modal.SendBackButtonPressed())
                {
                    navigation.PopModalAsync();
                }
                return "back: modal";
            }
            if (Phone.App.MainPage.SendBackButtonPressed())
            {
                return "back";
            }
            Phone.Sleep();
            return "back: on the first page the app goes to the background (OnSleep sent)";
        }
        #endregion
    }
}
