namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    partial class ActionAssemblyEditor
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView lvAssemblies;
        private System.Windows.Forms.ColumnHeader colAssembly;
        private System.Windows.Forms.ColumnHeader colStatus;
        private System.Windows.Forms.ColumnHeader colLocation;
        private System.Windows.Forms.Button btnAddAssembly;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ColumnHeader colCheck;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel4;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActionAssemblyEditor));
            this.lvAssemblies = new System.Windows.Forms.ListView();
            this.colCheck = new System.Windows.Forms.ColumnHeader();
            this.colAssembly = new System.Windows.Forms.ColumnHeader();
            this.colStatus = new System.Windows.Forms.ColumnHeader();
            this.colLocation = new System.Windows.Forms.ColumnHeader();
            this.btnAddAssembly = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // lvAssemblies
            // 
            this.lvAssemblies.CheckBoxes = true;
            this.lvAssemblies.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colCheck,
            this.colAssembly,
            this.colStatus,
            this.colLocation});
            resources.ApplyResources(this.lvAssemblies, "lvAssemblies");
            this.lvAssemblies.FullRowSelect = true;
            this.lvAssemblies.Name = "lvAssemblies";
            this.lvAssemblies.UseCompatibleStateImageBehavior = false;
            this.lvAssemblies.View = System.Windows.Forms.View.Details;
            this.lvAssemblies.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.lvAssemblies_ColumnWidthChanged);
            this.lvAssemblies.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lvAssemblies_ItemCheck);
            this.lvAssemblies.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lvAssemblies_MouseMove);
            this.lvAssemblies.MouseHover += new System.EventHandler(this.lvAssemblies_MouseHover);
            this.lvAssemblies.MouseLeave += new System.EventHandler(this.lvAssemblies_MouseLeave);
            // 
            // colCheck
            // 
            resources.ApplyResources(this.colCheck, "colCheck");
            // 
            // colAssembly
            // 
            resources.ApplyResources(this.colAssembly, "colAssembly");
            // 
            // colStatus
            // 
            resources.ApplyResources(this.colStatus, "colStatus");
            // 
            // colLocation
            // 
            resources.ApplyResources(this.colLocation, "colLocation");
            // 
            // btnAddAssembly
            // 
            resources.ApplyResources(this.btnAddAssembly, "btnAddAssembly");
            this.btnAddAssembly.Name = "btnAddAssembly";
            this.btnAddAssembly.UseVisualStyleBackColor = true;
            this.btnAddAssembly.Click += new System.EventHandler(this.btnAddAssembly_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnAddAssembly);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.label1);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // panel3
            // 
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.lvAssemblies);
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            // 
            // ActionAssemblyEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.Name = "ActionAssemblyEditor";
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
