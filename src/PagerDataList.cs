/*
 * Adds paging to the ASP.NET DataList: assigning DataSource wraps the data in a PagedDataSource
 * built from AllowPaging, PageSize and CurrentPageIndex, and records the page count and the number
 * of button groups. The paging settings live in ViewState, and the pager style's own state is
 * saved and restored alongside it as a Pair. On render, the items go into a table with pager rows
 * of numbered or previous/next postback links above, below or both. A clicked link posts a 1-based
 * page number back to RaisePostBackEvent, which stores the new index and raises PageIndexChanged;
 * the handler must assign DataSource again for the new page to show.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Fennoto.WebControls
{
	/// <summary>
	/// 继承自DataList控件，添加了分页功能的控件 <br/>
	/// <br/>
	/// 由于DataList没有分页功能，继承自DataGrid的API中，有一些属性套用在Datalist中可能没有意义。 <br/>
	/// 	如DataGridColumn <br/>
	/// </summary>
	[DescriptionAttribute("可分页的DataList控件www.pagercontrols.example")]
	public class PagerDataList : DataList, IPostBackEventHandler
	{
		//添加换页事件
		private EventHandler PageIndexChangedHandler;
		/// <summary>
		/// Created on the first read of PagerStyle; while it stays null there is no style state to
		/// save.
		/// </summary>
		private TableItemStyle pagerStyle;

		//添加属性
		[
		DescriptionAttribute("是否允许分页"), 
		CategoryAttribute("Appearance"), 
		BrowsableAttribute(true)
		]
		public virtual bool AllowPaging
		{
			get
			{
				// ViewState returns null for a key never set, so paging is off by default.
				object result = this.ViewState["AllowPaging"];
				return (result == null) ? false : (bool) result;
			}

			set
			{
				this.ViewState["AllowPaging"] = value;
			}
		}

		[
		DescriptionAttribute("当前页码"), 
		CategoryAttribute("Appearance"), 
		BrowsableAttribute(true)
		]
		public virtual int CurrentPageIndex
		{
			get
			{
				// A missing value is written back through the setter, which also stores group
				// index 0.
				object result = this.ViewState["CurrentPageIndex"];
				if(result == null)
				{
					CurrentPageIndex = 0;
				}
				return (result == null) ? 0 : (int) result;
			}

			set
			{
				// Integer division picks the group holding the page: with PageButtonGroupSize 10,
				// index 13 gives group 1, which covers pages 11 to 20. A group size of zero makes
				// this division throw DivideByZeroException.
				this.ViewState["CurrentPageIndex"] = value;
				//计算当前的按钮组
				CurrentPageButtonGroupIndex = value / PageButtonGroupSize;
			}
		}

		[
		DescriptionAttribute("页长"), 
		CategoryAttribute("Appearance"), 
		BrowsableAttribute(true)
		]
		public virtual int PageSize
		{
			get
			{
				// Writing the default through the setter stores it in ViewState, so it is saved
				// with the rest of the state.
				object result = this.ViewState["PageSize"];
				if(result == null)
				{
					PageSize = 10;
				}
				return (result == null) ? 10 : (int) result;
			}

			set
			{
				this.ViewState["PageSize"] = value;
			}
		}

		[
		DescriptionAttribute("总页数"), 
		CategoryAttribute("Appearance"), 
		BrowsableAttribute(false)
		]
		public virtual int PageCount
		{
			get
			{
				// Set from the last binding in the DataSource setter and kept in ViewState, so a
				// postback can check page numbers against it.
				object result = this.ViewState["PageCount"];
				if(result == null)
				{
					PageCount = 0;
				}
				return (result == null) ? 0 : (int) result;
			}

			set
			{
				this.ViewState["PageCount"] = value;
			}
		}

		[
		DescriptionAttribute("按钮个数"), 
		CategoryAttribute("Appearance"), 
		BrowsableAttribute(true)
		]
		public virtual int PageButtonGroupSize
		{
			get
			{
				// The number of numbered links shown at once in NumericPages mode.
				object result = this.ViewState["PageButtonGroupSize"];
				if(result == null)
				{
					PageButtonGroupSize = 10;
				}
				return (result == null) ? 10 : (int) result;
			}

			set
			{
				this.ViewState["PageButtonGroupSize"] = value;
			}
		}

		[
		DescriptionAttribute("当前按钮组的序号"), 
		CategoryAttribute("Appearance"), 
		BrowsableAttribute(false)
		]
		public virtual int CurrentPageButtonGroupIndex
		{
			get
			{
				// Kept in step with the page by the CurrentPageIndex setter; it is not recomputed
				// when PageButtonGroupSize changes.
				object result = this.ViewState["CurrentPageButtonGroupIndex"];
				if(result == null)
				{
					CurrentPageButtonGroupIndex = 0;
				}
				return (result == null) ? 0 : (int) result;
			}

			set
			{
				this.ViewState["CurrentPageButtonGroupIndex"] = value;
			}
		}

		[
		DescriptionAttribute("当前按钮组总个数"), 
		CategoryAttribute("Appearance"), 
		BrowsableAttribute(false)
		]
		public virtual int PageButtonGroupCount
		{
			get
			{
				// Computed in the DataSource setter from PageCount and PageButtonGroupSize.
				object result = this.ViewState["PageButtonGroupCount"];
				if(result == null)
				{
					PageButtonGroupCount = 0;
				}
				return (result == null) ? 0 : (int) result;
			}

			set
			{
				this.ViewState["PageButtonGroupCount"] = value;
			}
		}

		[
		ObsoleteAttribute("该属性过时，请使用PagerStyle中的HorizontalAlign", true), 
		DescriptionAttribute("按钮水平方向"), 
		CategoryAttribute("Appearance"), 
		BrowsableAttribute(true)
		]
		public virtual HorizontalAlign PageButtonHorizontalAlign
		{
			get
			{
				object result = this.ViewState["PageButtonHorizontalAlign"];
				if(result == null)
				{
					PageButtonHorizontalAlign = HorizontalAlign.Right;
				}
				return (result == null) ? HorizontalAlign.Right : (HorizontalAlign) result;
			}

			set
			{
				this.ViewState["PageButtonHorizontalAlign"] = value;
			}
		}

		[
		DescriptionAttribute("分页模式"), 
		CategoryAttribute("Appearance"), 
		BrowsableAttribute(true)
		]
		public virtual PagerMode PageMode
		{
			get
			{
				// Any mode other than NextPrev renders numbered links.
				object result = this.ViewState["PageMode"];
				if(result == null)
				{
					PageMode = PagerMode.NumericPages;
				}
				return (result == null) ? PagerMode.NumericPages : (PagerMode) result;
			}

			set
			{
				this.ViewState["PageMode"] = value;
			}
		}
		[
		DescriptionAttribute("上一页按钮名称"), 
		CategoryAttribute("Appearance"), 
		BrowsableAttribute(true)
		]
		public virtual String PrevPageText
		{
			get
			{
				// HtmlTextWriter.Write outputs this text as is, without HTML encoding.
				object result = this.ViewState["PrevPageText"];
				if(result == null)
				{
					PrevPageText = "<";
				}
				return (result == null) ? "<" : (String) result;
			}

			set
			{
				this.ViewState["PrevPageText"] = value;
			}
		}
		
		[
		DescriptionAttribute("下一页按钮名称"), 
		CategoryAttribute("Appearance"), 
		BrowsableAttribute(true)
		]
		public virtual String NextPageText
		{
			get
			{
				object result = this.ViewState["NextPageText"];
				if(result == null)
				{
					NextPageText = ">";
				}
				return (result == null) ? ">" : (String) result;
			}

			set
			{
				this.ViewState["NextPageText"] = value;
			}
		}

		[DescriptionAttribute("分页按钮的位置"),
		CategoryAttribute("Appearance"), 
		BrowsableAttribute(true)]
		public virtual PagerPosition PagerPosition
		{
			get
			{
				object result = this.ViewState["PagerPosition"];
				if(result == null)
				{
					PagerPosition = PagerPosition.Bottom;
				}
				return (result==null) ? PagerPosition.Bottom : (PagerPosition)result;
			}

			set
			{
				this.ViewState["PagerPosition"] = value;
			}
		}


		[DescriptionAttribute("是否显示分页按钮"),
		DefaultValue(true),
		CategoryAttribute("Appearance"), 
		BrowsableAttribute(true)]
		public virtual bool ShowPager
		{
			get
			{
				object result = this.ViewState["ShowPager"];
				// The pager is shown unless it is turned off.
				return (result == null) ? true : (bool)result;
			}
			set
			{
				this.ViewState["ShowPager"] = value;
			}
		}

		[DescriptionAttribute("分页节的样式属性")]
		[Bindable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[NotifyParentPropertyAttribute(true)]
		[CategoryAttribute("Appearance")]
		[BrowsableAttribute(true)]
		public virtual TableItemStyle PagerStyle
		{
			get
			{
				if(pagerStyle==null)
				{
					// A style object cannot be serialized into ViewState, so it is kept in a field
					// and its own state is saved and loaded with the control's state below.
					pagerStyle=new TableItemStyle();
					// A style created after tracking has begun must track too, or the changes made
					// to it would not be saved.
					if(this.IsTrackingViewState)
					{
						((IStateManager)pagerStyle).TrackViewState();
					}
				}
				return pagerStyle;
			}
			set
			{
				// The values are copied into a new tracked style, so they are saved with the state.
				pagerStyle=null;
				PagerStyle.CopyFrom(value);
			}
		}

		protected override void TrackViewState()
		{
			// Base tracking comes first; a style created later starts tracking in the PagerStyle
			// getter.
			base.TrackViewState();
			if(pagerStyle!=null)
			{
				((IStateManager)pagerStyle).TrackViewState();
			}
		}

		protected override object SaveViewState()
		{
			object baseState=base.SaveViewState();
			object styleState=(pagerStyle==null) ? null : ((IStateManager)pagerStyle).SaveViewState();
			// The saved state is either null or a Pair of base state and style state, and
			// LoadViewState expects that shape.
			return (baseState==null && styleState==null) ? null : new Pair(baseState, styleState);
		}

		protected override void LoadViewState(object savedState)
		{
			Pair state=(Pair)savedState;
			base.LoadViewState((state==null) ? null : state.First);
			if(state!=null && state.Second!=null)
			{
				((IStateManager)PagerStyle).LoadViewState(state.Second);
			}
		}

		/// <summary>
		/// 数据源 <br/>
		/// </summary>
		public new IEnumerable DataSource
		{
			set
			{
				// Paging settings must be set before DataSource, because PageCount and the current
				// page are taken from them when the data is assigned.
				PagedDataSource pds=new PagedDataSource();
				pds.AllowPaging=this.AllowPaging;
				pds.PageSize=this.PageSize;
				pds.CurrentPageIndex=CurrentPageIndex;
				pds.DataSource=value;
				base.DataSource=pds;
				//计算总页码
				PageCount=pds.PageCount;
				//计算按钮组总个数
				PageButtonGroupCount=PageCount/PageButtonGroupSize;
				// Rounds the division up: 23 pages in groups of 10 give 2, plus 1 for the partial
				// group, so 3; 0 pages give 0 groups.
				if(PageCount%PageButtonGroupSize>0)
				{
					PageButtonGroupCount+=1;
				}
			}
		}

		/// <summary>
		/// 输出DataList开始标记 <br/>
		/// </summary>
		/// <param name="writer"></param>
		public override void RenderBeginTag(HtmlTextWriter writer)
		{
			// Comment markers are written before the list's own opening tag.
			writer.WriteLine();
			writer.Write("<!------------------------------ ");
			writer.Write("PagerDataList Start");
			writer.WriteLine(" ------------------------------>");
			writer.Write("<!-------- ");
			writer.Write("Copyright:2003 PagerControls (webmaster@pagercontrols.example , www.pagercontrols.example)");
			writer.Write(" ---------");
			writer.WriteLine(">");
			base.RenderBeginTag(writer);
		}

		/// <summary>
		/// 输出DataList 结束标记
		/// </summary>
		/// <param name="writer"></param>
		public override void RenderEndTag(HtmlTextWriter writer)
		{
			base.RenderEndTag(writer);
			writer.Write("<!------------------------------- ");
			writer.Write("PagerDataList End");
			writer.Write(" --------------------------------");
			writer.WriteLine(">");
		}

		/// <summary>
		/// 输出DataList内容
		/// </summary>
		/// <param name="output"></param>

		protected override void RenderContents(HtmlTextWriter output)
		{
			this.RenderBeginTag(output);
			if (ShowPager)
			{
				// When the pager is shown, the items and the pager rows share one outer table that
				// takes the control's style.
				Table tbl=new Table();
				TableRow row=new TableRow();
				TableCell cell=new TableCell();
				tbl.ApplyStyle(this.ControlStyle);
				tbl.RenderBeginTag(output);

				if (PagerPosition==PagerPosition.Top || PagerPosition==PagerPosition.TopAndBottom)
				{
					buildPageButton(output);
				}

				row.RenderBeginTag(output);
				cell.RenderBeginTag(output);
				// The list items are placed in a single cell, so the pager rows sit above or below
				// them.
				base.RenderContents(output);
				cell.RenderEndTag(output);
				row.RenderEndTag(output);

				if (PagerPosition==PagerPosition.Bottom  || PagerPosition==PagerPosition.TopAndBottom)
				{
					buildPageButton(output);
				}
				tbl.RenderEndTag(output);
			}
			else
			{
				// Without a pager, only the items are rendered.
				base.RenderContents(output);
			}
			this.RenderEndTag(output);
		}

		/// <summary>
		/// 改变页码事件 <br/>
		/// 点击每个数字触发事件 <br/>
		/// </summary>
		[DescriptionAttribute("换页事件")]
		[CategoryAttribute("Event")]
		[BrowsableAttribute(true)]
		public event EventHandler PageIndexChanged
		{
			add
			{
				// Handlers are kept in a private delegate that OnPageIndexChanged invokes.
				PageIndexChangedHandler+=value;
			}
			remove
			{
				PageIndexChangedHandler-=value;
			}
		}

		protected virtual void OnPageIndexChanged(DataGridPageChangedEventArgs e)
		{
			if (PageIndexChangedHandler != null)
			{
				// Handlers receive a DataGridPageChangedEventArgs with a null command source and
				// the new zero-based index.
				PageIndexChangedHandler(this, e);
			}
		}

		#region IPostBackEventHandler 成员

		public void RaisePostBackEvent(string eventArgument)
		{
			//执行事件
			if(eventArgument != null && eventArgument != "")
			{
				// Throws on any non-numeric argument. Page numbers outside the pages of the last
				// binding are ignored.
				int pageNumber = Int32.Parse(eventArgument);
				if(pageNumber < 1 || pageNumber > PageCount)
				{
					return;
				}
				// The posted number is 1-based; storing it as an index also moves
				// CurrentPageButtonGroupIndex to the group holding that page.
				CurrentPageIndex = pageNumber - 1;
				//触发页码改变事件
				OnPageIndexChanged(new DataGridPageChangedEventArgs(null,pageNumber - 1));
			}

		}

		#endregion

		/// <summary>
		/// 创建分页按钮
		/// </summary>
		protected virtual void buildPageButton(HtmlTextWriter output)
		{
			// Each pager is written as its own row of the outer table.
			output.RenderBeginTag(HtmlTextWriterTag.Tr);
			TableCell cell=new TableCell();
			if (this.PagerStyle!=null)
			{
				cell.ApplyStyle(PagerStyle);
			}
			cell.RenderBeginTag(output);
			if (PageMode == PagerMode.NextPrev)
			{
				// The previous link posts CurrentPageIndex itself, which as a 1-based number is
				// the previous page: index 3 (page 4) posts "3", which becomes index 2.
				if (CurrentPageIndex>0)
				{
					output.AddAttribute(HtmlTextWriterAttribute.Href, this.Page.GetPostBackClientHyperlink(this, CurrentPageIndex.ToString()));
					output.RenderBeginTag(HtmlTextWriterTag.A);
					output.Write(this.PrevPageText);
					output.RenderEndTag();
					output.Write(" ");
				}
				// The next link posts CurrentPageIndex + 2: index 3 posts "5", which becomes index
				// 4; it is left out on the last page.
				if (CurrentPageIndex<PageCount-1)
				{
					output.AddAttribute(HtmlTextWriterAttribute.Href, this.Page.GetPostBackClientHyperlink(this, (CurrentPageIndex+2).ToString()));
					output.RenderBeginTag(HtmlTextWriterTag.A);
					output.Write(this.NextPageText);
					output.RenderEndTag();
				}
			}
			else
			{
				// The back "..." link posts the first page of the previous group: from group 2
				// with size 10 it posts 11.
				if (CurrentPageButtonGroupIndex>0)
				{
					output.AddAttribute(HtmlTextWriterAttribute.Href, this.Page.GetPostBackClientHyperlink(this, ((CurrentPageButtonGroupIndex-1)*PageButtonGroupSize+1).ToString()));
					output.RenderBeginTag(HtmlTextWriterTag.A);
					output.Write("...");
					output.RenderEndTag();
					output.Write(" ");
				}

				// start is the 1-based first page of the group; the loop stops after the last page
				// or after a full group, so with 23 pages, group 2 shows pages 21 to 23.
				int start = CurrentPageButtonGroupIndex * PageButtonGroupSize+1;
				int currentpage = CurrentPageIndex;
				for (int i = start, j = 0; i <= PageCount && j < PageButtonGroupSize; i++, j++)
				{
					// The current page is written in bold and is not a link.
					if (i - 1 == currentpage)
					{
						output.RenderBeginTag(HtmlTextWriterTag.Strong);
						output.Write(i.ToString() + " ");
						output.RenderEndTag();
					}
					else
					{
						output.AddAttribute(HtmlTextWriterAttribute.Href, this.Page.GetPostBackClientHyperlink(this, i.ToString()));
						output.RenderBeginTag(HtmlTextWriterTag.A);
						output.Write(i.ToString());
						output.RenderEndTag();
						output.Write(" ");
					}
				}

				// The forward "..." link appears only if a later group exists; from group 1 of 3,
				// with size 10, it posts 21.
				if (CurrentPageButtonGroupIndex<PageButtonGroupCount-1)
				{
					output.AddAttribute(HtmlTextWriterAttribute.Href, this.Page.GetPostBackClientHyperlink(this, ((CurrentPageButtonGroupIndex+1)*PageButtonGroupSize+1).ToString()));
					output.RenderBeginTag(HtmlTextWriterTag.A);
					output.Write("...");
					output.RenderEndTag();
				}
			}
			cell.RenderEndTag(output);
			output.RenderEndTag();
		}
	}
}
