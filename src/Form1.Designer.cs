namespace Doc_Tree_Viewer
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.TextRTB = new System.Windows.Forms.RichTextBox();
            this.PropsRTB = new System.Windows.Forms.RichTextBox();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.CharsRTB = new System.Windows.Forms.RichTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.PictBox = new System.Windows.Forms.PictureBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.StripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.HideNullProps = new System.Windows.Forms.CheckBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deleteThisNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.insertNewNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TreeView1 = new Doc_Tree_Viewer.BufferedTreeView();
            this.menuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictBox)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "00 - Document.png");
            this.imageList1.Images.SetKeyName(1, "01 - SectionList.png");
            this.imageList1.Images.SetKeyName(2, "02 - Section.png");
            this.imageList1.Images.SetKeyName(3, "03 - Paragraph.png");
            this.imageList1.Images.SetKeyName(4, "04 - Textrun.png");
            this.imageList1.Images.SetKeyName(5, "05 - Hyperlink.png");
            this.imageList1.Images.SetKeyName(6, "06 - FormField.png");
            this.imageList1.Images.SetKeyName(7, "07 - Image.png");
            this.imageList1.Images.SetKeyName(8, "08 - Object.png");
            this.imageList1.Images.SetKeyName(9, "09 - Table.png");
            this.imageList1.Images.SetKeyName(10, "10 - Row.png");
            this.imageList1.Images.SetKeyName(11, "11 - Cell.png");
            // 
            // TextRTB
            // 
            this.TextRTB.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.TextRTB.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.TextRTB.Location = new System.Drawing.Point(427, 30);
            this.TextRTB.Name = "TextRTB";
            this.TextRTB.ReadOnly = true;
            this.TextRTB.Size = new System.Drawing.Size(450, 100);
            this.TextRTB.TabIndex = 1;
            this.TextRTB.Text = "";
            // 
            // PropsRTB
            // 
            this.PropsRTB.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.PropsRTB.Location = new System.Drawing.Point(427, 240);
            this.PropsRTB.Name = "PropsRTB";
            this.PropsRTB.ReadOnly = true;
            this.PropsRTB.Size = new System.Drawing.Size(450, 260);
            this.PropsRTB.TabIndex = 2;
            this.PropsRTB.Text = "";
            // 
            // menuStrip1
            // 
            this.menuStrip1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.aboutToolStripMenuItem2});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(890, 24);
            this.menuStrip1.TabIndex = 3;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openFileToolStripMenuItem,
            this.saveFileToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // openFileToolStripMenuItem
            // 
            this.openFileToolStripMenuItem.Name = "openFileToolStripMenuItem";
            this.openFileToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.openFileToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.openFileToolStripMenuItem.Text = "Open file";
            this.openFileToolStripMenuItem.Click += new System.EventHandler(this.openFileToolStripMenuItem_Click);
            // 
            // saveFileToolStripMenuItem
            // 
            this.saveFileToolStripMenuItem.Name = "saveFileToolStripMenuItem";
            this.saveFileToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.saveFileToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.saveFileToolStripMenuItem.Text = "Save file";
            this.saveFileToolStripMenuItem.Click += new System.EventHandler(this.saveFileToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem2
            // 
            this.aboutToolStripMenuItem2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem3});
            this.aboutToolStripMenuItem2.Name = "aboutToolStripMenuItem2";
            this.aboutToolStripMenuItem2.Size = new System.Drawing.Size(52, 20);
            this.aboutToolStripMenuItem2.Text = "About";
            // 
            // aboutToolStripMenuItem3
            // 
            this.aboutToolStripMenuItem3.Name = "aboutToolStripMenuItem3";
            this.aboutToolStripMenuItem3.Size = new System.Drawing.Size(152, 22);
            this.aboutToolStripMenuItem3.Text = "About";
            this.aboutToolStripMenuItem3.Click += new System.EventHandler(this.aboutToolStripMenuItem3_Click);
            // 
            // CharsRTB
            // 
            this.CharsRTB.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.CharsRTB.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.CharsRTB.Location = new System.Drawing.Point(427, 150);
            this.CharsRTB.Name = "CharsRTB";
            this.CharsRTB.ReadOnly = true;
            this.CharsRTB.Size = new System.Drawing.Size(450, 67);
            this.CharsRTB.TabIndex = 4;
            this.CharsRTB.Text = "";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(427, 223);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(66, 15);
            this.label1.TabIndex = 5;
            this.label1.Text = "Properties:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label2.Location = new System.Drawing.Point(427, 13);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(60, 15);
            this.label2.TabIndex = 6;
            this.label2.Text = "Plain text:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label3.Location = new System.Drawing.Point(427, 133);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(114, 15);
            this.label3.TabIndex = 7;
            this.label3.Text = "Hex representation:";
            // 
            // PictBox
            // 
            this.PictBox.BackColor = System.Drawing.SystemColors.ControlLight;
            this.PictBox.Location = new System.Drawing.Point(427, 30);
            this.PictBox.Name = "PictBox";
            this.PictBox.Size = new System.Drawing.Size(450, 400);
            this.PictBox.TabIndex = 8;
            this.PictBox.TabStop = false;
            this.PictBox.Visible = false;
            // 
            // statusStrip1
            // 
            this.statusStrip1.AutoSize = false;
            this.statusStrip1.BackColor = System.Drawing.SystemColors.Control;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.StripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 516);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(890, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.Stretch = false;
            this.statusStrip1.TabIndex = 9;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // StripStatusLabel1
            // 
            this.StripStatusLabel1.Name = "StripStatusLabel1";
            this.StripStatusLabel1.Size = new System.Drawing.Size(187, 17);
            this.StripStatusLabel1.Text = "Application started. No action yet.";
            // 
            // HideNullProps
            // 
            this.HideNullProps.AutoSize = true;
            this.HideNullProps.Location = new System.Drawing.Point(520, 223);
            this.HideNullProps.Name = "HideNullProps";
            this.HideNullProps.Size = new System.Drawing.Size(159, 17);
            this.HideNullProps.TabIndex = 10;
            this.HideNullProps.Text = "Hide null or empty properties";
            this.HideNullProps.UseVisualStyleBackColor = true;
            this.HideNullProps.CheckedChanged += new System.EventHandler(this.HideNullProps_CheckedChanged);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteThisNodeToolStripMenuItem,
            this.insertNewNodeToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(184, 48);
            // 
            // deleteThisNodeToolStripMenuItem
            // 
            this.deleteThisNodeToolStripMenuItem.Name = "deleteThisNodeToolStripMenuItem";
            this.deleteThisNodeToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.deleteThisNodeToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.deleteThisNodeToolStripMenuItem.Text = "Delete this node";
            this.deleteThisNodeToolStripMenuItem.Click += new System.EventHandler(this.deleteThisNodeToolStripMenuItem_Click);
            // 
            // insertNewNodeToolStripMenuItem
            // 
            this.insertNewNodeToolStripMenuItem.Name = "insertNewNodeToolStripMenuItem";
            this.insertNewNodeToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Insert;
            this.insertNewNodeToolStripMenuItem.Size = new System.Drawing.Size(183, 22);
            this.insertNewNodeToolStripMenuItem.Text = "Insert new node";
            this.insertNewNodeToolStripMenuItem.Click += new System.EventHandler(this.insertNewNodeToolStripMenuItem_Click);
            // 
            // TreeView1
            // 
            this.TreeView1.ImageIndex = 0;
            this.TreeView1.ImageList = this.imageList1;
            this.TreeView1.Location = new System.Drawing.Point(12, 30);
            this.TreeView1.Name = "TreeView1";
            this.TreeView1.SelectedImageIndex = 0;
            this.TreeView1.Size = new System.Drawing.Size(400, 470);
            this.TreeView1.TabIndex = 0;
            this.TreeView1.NodeMouseHover += new System.Windows.Forms.TreeNodeMouseHoverEventHandler(this.TreeView1_NodeMouseHover);
            this.TreeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TV_AfterSelect);
            this.TreeView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TreeView1_KeyDown);
            this.TreeView1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TreeView1_MouseUp);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ClientSize = new System.Drawing.Size(890, 538);
            this.Controls.Add(this.HideNullProps);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.CharsRTB);
            this.Controls.Add(this.PropsRTB);
            this.Controls.Add(this.TextRTB);
            this.Controls.Add(this.TreeView1);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.PictBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Location = new System.Drawing.Point(80, 60);
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Document Tree Viewer";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PictBox)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RichTextBox TextRTB;
        private BufferedTreeView TreeView1;
        private System.Windows.Forms.RichTextBox PropsRTB;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openFileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem3;
        private System.Windows.Forms.RichTextBox CharsRTB;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.PictureBox PictBox;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel StripStatusLabel1;
        private System.Windows.Forms.ToolStripMenuItem saveFileToolStripMenuItem;
        private System.Windows.Forms.CheckBox HideNullProps;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem deleteThisNodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem insertNewNodeToolStripMenuItem;
        private System.Windows.Forms.ImageList imageList1;
    }
}
