namespace PrintableCalPowerPoint
{
    partial class PrintableCalRibbon : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        public PrintableCalRibbon()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.tabPrintableCal = this.Factory.CreateRibbonTab();
            this.groupCalendar = this.Factory.CreateRibbonGroup();
            this.toggleButtonShow = this.Factory.CreateRibbonToggleButton();
            this.splitButtonQuickCalendar = this.Factory.CreateRibbonSplitButton();
            this.toggleButtonDatePicker = this.Factory.CreateRibbonToggleButton();
            this.toggleButtonLegend = this.Factory.CreateRibbonToggleButton();
            this.toggleButtonMiniCalendar = this.Factory.CreateRibbonToggleButton();
            this.buttonOptions = this.Factory.CreateRibbonButton();
            // 
            // tabPrintableCal
            // 
            this.tabPrintableCal.Groups.Add(this.groupCalendar);
            this.tabPrintableCal.Label = "PrintableCal";
            this.tabPrintableCal.Name = "tabPrintableCal";
            // 
            // groupCalendar
            // 
            this.groupCalendar.Items.Add(this.toggleButtonShow);
            this.groupCalendar.Items.Add(this.splitButtonQuickCalendar);
            this.groupCalendar.Items.Add(this.toggleButtonDatePicker);
            this.groupCalendar.Items.Add(this.toggleButtonLegend);
            this.groupCalendar.Items.Add(this.toggleButtonMiniCalendar);
            this.groupCalendar.Items.Add(this.buttonOptions);
            this.groupCalendar.Label = "Calendar";
            this.groupCalendar.Name = "groupCalendar";
            // 
            // toggleButtonShow
            // 
            this.toggleButtonShow.Label = "Create Calendar";
            this.toggleButtonShow.Name = "toggleButtonShow";
            this.toggleButtonShow.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.toggleButtonShow_Click);
            // 
            // splitButtonQuickCalendar
            // 
            this.splitButtonQuickCalendar.Label = "Quick Calendar";
            this.splitButtonQuickCalendar.Name = "splitButtonQuickCalendar";
            this.splitButtonQuickCalendar.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.splitButtonQuickCalendar_Click);
            // one button for each of the 8 recent templates ThisAddIn keeps: made before the
            // ribbon loads, since its items cannot change after
            for (var i = 0; i < 8; i++)
            {
                var recentTemplateButton = this.Factory.CreateRibbonButton();
                recentTemplateButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.recentTemplateButton_Click);
                this.splitButtonQuickCalendar.Items.Add(recentTemplateButton);
            }
            // 
            // toggleButtonDatePicker
            // 
            this.toggleButtonDatePicker.Label = "Insert Date";
            this.toggleButtonDatePicker.Name = "toggleButtonDatePicker";
            this.toggleButtonDatePicker.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.toggleButtonDatePicker_Click);
            // 
            // toggleButtonLegend
            // 
            this.toggleButtonLegend.Label = "Insert Legend";
            this.toggleButtonLegend.Name = "toggleButtonLegend";
            this.toggleButtonLegend.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.toggleButtonLegend_Click);
            // 
            // toggleButtonMiniCalendar
            // 
            this.toggleButtonMiniCalendar.Label = "Insert Mini Calendar";
            this.toggleButtonMiniCalendar.Name = "toggleButtonMiniCalendar";
            this.toggleButtonMiniCalendar.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.toggleButtonMiniCalendar_Click);
            // 
            // buttonOptions
            // 
            this.buttonOptions.Label = "Options";
            this.buttonOptions.Name = "buttonOptions";
            this.buttonOptions.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.buttonOptions_Click);
            // 
            // PrintableCalRibbon
            // 
            this.RibbonType = "Microsoft.PowerPoint.Presentation";
            this.Tabs.Add(this.tabPrintableCal);
        }

        #endregion

        internal Microsoft.Office.Tools.Ribbon.RibbonTab tabPrintableCal;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup groupCalendar;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton toggleButtonShow;
        internal Microsoft.Office.Tools.Ribbon.RibbonSplitButton splitButtonQuickCalendar;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton toggleButtonDatePicker;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton toggleButtonLegend;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton toggleButtonMiniCalendar;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton buttonOptions;
    }
}
