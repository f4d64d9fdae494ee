<%@ Page Language="C#" %>
<%@ Register TagPrefix="fen" Namespace="Fennoto.WebControls" Assembly="PagerDataList" %>
<script runat="server">
	void Bind(PagerDataList list)
	{
		ArrayList items = new ArrayList();
		for (int i = 1; i <= 95; i++)
		{
			items.Add("Item " + i);
		}
		list.DataSource = items;
		list.DataBind();
	}

	protected void Page_Load(object sender, EventArgs e)
	{
		if (!IsPostBack)
		{
			Bind(NumberedList);
			Bind(NextPrevList);
		}
	}

	protected void List_PageIndexChanged(object sender, EventArgs e)
	{
		Bind((PagerDataList) sender);
	}
</script>
<html>
<head><title>PagerDataList example</title></head>
<body>
<form runat="server">
	<h2>Numbered pager</h2>
	<fen:PagerDataList ID="NumberedList" runat="server" AllowPaging="true" PageSize="10" PageButtonGroupSize="4"
		PagerPosition="TopAndBottom" OnPageIndexChanged="List_PageIndexChanged">
		<PagerStyle HorizontalAlign="Center" BackColor="#E0E0E0" />
		<ItemTemplate><%# Container.DataItem %></ItemTemplate>
	</fen:PagerDataList>
	<h2>Previous/next pager</h2>
	<fen:PagerDataList ID="NextPrevList" runat="server" AllowPaging="true" PageSize="7" PageMode="NextPrev"
		PrevPageText="&laquo; Previous" NextPageText="Next &raquo;" OnPageIndexChanged="List_PageIndexChanged">
		<ItemTemplate><%# Container.DataItem %></ItemTemplate>
	</fen:PagerDataList>
</form>
</body>
</html>
