/*
 * Tests a paging data list the way a page uses it: each test builds the list inside a Page, binds
 * the integers 1 to n, renders the list and turns the HTML into a short token string with regular
 * expressions. NewList configures the list, Bind sets CurrentPageIndex before binding, and Tokens
 * or PagerOf reduce the markup for comparison. Postbacks are raised through IPostBackEventHandler
 * directly. A view state round trip goes through a subclass that exposes the protected state
 * methods.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using Xunit;

namespace Fennoto.WebControls.Tests
{
	/// <summary>
	/// Drives PagerDataList as a page does: in a Page, with its properties set, DataSource assigned,
	/// DataBind called and the control rendered to HTML.
	/// </summary>
	public class PagerDataListTests
	{
		class ItemTemplate : ITemplate
		{
			public void InstantiateIn(Control container)
			{
				Literal literal = new Literal();
				// DataItem is read when DataBinding fires rather than in InstantiateIn, because
				// the item's data is assigned only after the template is instantiated; each item
				// then renders as "[n]".
				literal.DataBinding += delegate { literal.Text = "[" + ((DataListItem) container).DataItem + "]"; };
				container.Controls.Add(literal);
			}
		}

		// Exposes the view state steps that a page runs around a postback.
		class StatefulList : PagerDataList
		{
			public new void TrackViewState() { base.TrackViewState(); }
			public new object SaveViewState() { return base.SaveViewState(); }
			public new void LoadViewState(object state) { base.LoadViewState(state); }
		}

		static PagerDataList NewList(int pageSize, int groupSize)
		{
			PagerDataList list = new PagerDataList();
			list.ID = "list";
			list.ItemTemplate = new ItemTemplate();
			// The list sits in a Page, so its pager links render as __doPostBack calls that Tokens
			// can match.
			new Page().Controls.Add(list);
			list.AllowPaging = true;
			list.PageSize = pageSize;
			list.PageButtonGroupSize = groupSize;
			return list;
		}

		static string Bind(PagerDataList list, int itemCount)
		{
			ArrayList items = new ArrayList();
			for (int i = 1; i <= itemCount; i++)
			{
				items.Add(i);
			}
			list.DataSource = items;
			list.DataBind();
			StringWriter text = new StringWriter();
			list.RenderControl(new HtmlTextWriter(text));
			return text.ToString();
		}

		static string Bind(PagerDataList list, int itemCount, int pageIndex)
		{
			// The index is set before DataBind so binding picks that page; for example, index 2
			// with page size 5 shows items 11 to 15.
			list.CurrentPageIndex = pageIndex;
			return Bind(list, itemCount);
		}

		// The rendered items and pager entries in order: "[n]" an item, "text>n" a postback link with
		// argument n, "*n" the current page in <strong>.
		static string Tokens(string html)
		{
			string tokens = "";
			// Group 1 captures an item number; groups 2 and 3 capture a link's postback argument
			// and its text, with &#39; being the HTML-encoded apostrophe; group 4 captures the
			// current page number, which is followed by a space inside <strong>.
			foreach (Match m in Regex.Matches(html, @"\[(\d+)\]|__doPostBack\(&#39;list&#39;,&#39;(\d+)&#39;\)"">([^<]*)</a>|<strong>(\d+) </strong>"))
			{
				tokens += " " + (m.Groups[1].Success ? "[" + m.Groups[1].Value + "]"
					: m.Groups[2].Success ? m.Groups[3].Value + ">" + m.Groups[2].Value : "*" + m.Groups[4].Value);
			}
			return tokens.Trim();
		}

		static string PagerOf(string html)
		{
			// Drops the item tokens and keeps only the pager, so "[1] [2] *1 2>2" becomes "*1
			// 2>2".
			return Regex.Replace(Tokens(html), @"\[\d+\] ?", "").Trim();
		}

		[Fact]
		public void PagedListRendersOnlyTheCurrentPage()
		{
			PagerDataList list = NewList(5, 2);
			string html = Bind(list, 23, 2);
			Assert.StartsWith("[11] [12] [13] [14] [15] ", Tokens(html));
			Assert.DoesNotContain("[10]", html);
			Assert.DoesNotContain("[16]", html);
			Assert.Equal(5, list.PageCount);
			// 23 items at 5 per page give 5 pages, and groups of 2 pages give 3 groups, the last
			// holding only page 5.
			Assert.Equal(3, list.PageButtonGroupCount);

			list = NewList(5, 2);
			list.AllowPaging = false;
			html = Bind(list, 23);
			for (int i = 1; i <= 23; i++)
			{
				Assert.Contains("[" + i + "]", html);
			}
			Assert.Equal(1, list.PageCount);
		}

		[Fact]
		public void NumberedPagerShowsTheCurrentGroupWithGroupLinks()
		{
			Assert.Equal("*1 2>2 3>3 ...>4", PagerOf(Bind(NewList(5, 3), 40, 0)));
			// Link arguments are 1-based page numbers; page 5 lies in the group of pages 4 to 6,
			// so "...>1" opens the first page of the previous group and "...>7" the first page of
			// the next.
			Assert.Equal("...>1 4>4 *5 6>6 ...>7", PagerOf(Bind(NewList(5, 3), 40, 4)));
			// The last group stops at PageCount and has no next-group link.
			Assert.Equal("...>4 *7 8>8", PagerOf(Bind(NewList(5, 3), 40, 6)));
		}

		[Fact]
		public void NextPrevPagerLinksOnlyToExistingPages()
		{
			PagerDataList list = NewList(5, 3);
			list.PageMode = PagerMode.NextPrev;
			// On the first page only the next link appears; its default text is ">", so its token
			// reads ">>2".
			Assert.Equal(">>2", PagerOf(Bind(list, 23, 0)));
			list.PrevPageText = "Back";
			list.NextPageText = "On";
			Assert.Equal("Back>2 On>4", PagerOf(Bind(list, 23, 2)));
			Assert.Equal("Back>4", PagerOf(Bind(list, 23, 4)));
		}

		[Fact]
		public void PostBackChangesThePageAndRaisesPageIndexChanged()
		{
			PagerDataList list = NewList(5, 3);
			Bind(list, 40, 0);
			int raised = 0;
			list.PageIndexChanged += delegate(object sender, EventArgs e)
			{
				raised++;
				Assert.Same(list, sender);
				Assert.Equal(6, ((DataGridPageChangedEventArgs) e).NewPageIndex);
			};

			((IPostBackEventHandler) list).RaisePostBackEvent("7");
			Assert.Equal(1, raised);
			Assert.Equal(6, list.CurrentPageIndex);
			Assert.Equal(2, list.CurrentPageButtonGroupIndex);
			Assert.Equal("[31] [32] [33] [34] [35] ...>4 *7 8>8", Tokens(Bind(list, 40)));

			((IPostBackEventHandler) list).RaisePostBackEvent("");
			Assert.Equal(1, raised);
			Assert.Equal(6, list.CurrentPageIndex);
		}

		[Fact]
		public void PagerPositionStyleAndShowPagerShapeTheMarkup()
		{
			PagerDataList list = NewList(5, 3);
			Assert.Equal("[1] [2] [3] [4] [5] *1 2>2", Tokens(Bind(list, 10)));
			list.PagerPosition = PagerPosition.Top;
			Assert.Equal("*1 2>2 [1] [2] [3] [4] [5]", Tokens(Bind(list, 10)));
			list.PagerPosition = PagerPosition.TopAndBottom;
			list.PagerStyle.HorizontalAlign = HorizontalAlign.Center;
			list.PagerStyle.BackColor = System.Drawing.Color.Yellow;
			string html = Bind(list, 10);
			Assert.Equal("*1 2>2 [1] [2] [3] [4] [5] *1 2>2", Tokens(html));
			Assert.Equal(2, Regex.Matches(html, @"<td align=""center"" style=""background-color:Yellow;""><strong>1 ").Count);
			Assert.Matches(@"(?s)^\s*<!-+ PagerDataList Start -+>.*<table id=""list""", html);
			Assert.Matches(@"</table><!-+ PagerDataList End -+>\s*$", html);
			Assert.Equal(3, Regex.Matches(html, "<table").Count);

			list.ShowPager = false;
			html = Bind(list, 10);
			Assert.Equal("[1] [2] [3] [4] [5]", Tokens(html));
			Assert.Equal(2, Regex.Matches(html, "<table").Count);

			// A pager style changed from code after tracking starts is saved with the page's state.
			StatefulList saved = new StatefulList();
			// Tracking must start before the style change, or the change is not recorded and
			// SaveViewState would not carry it.
			saved.TrackViewState();
			saved.PagerStyle.BackColor = System.Drawing.Color.Yellow;
			// The state goes through ObjectStateFormatter as a page's state would, so this also
			// checks that the saved style serializes.
			string state = new ObjectStateFormatter().Serialize(saved.SaveViewState());
			StatefulList loaded = new StatefulList();
			loaded.LoadViewState(new ObjectStateFormatter().Deserialize(state));
			Assert.Equal(System.Drawing.Color.Yellow, loaded.PagerStyle.BackColor);
		}
	}
}
