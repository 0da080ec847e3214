using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BravoRa.Properties;

namespace BravoRa.UI
{
    partial class PreviewForm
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
            // components owns the context menu and both tooltips, so disposing it releases them;
            // base.Dispose handles the controls.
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
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miShowInfo = new System.Windows.Forms.ToolStripMenuItem();
            this.miKeywordByName = new System.Windows.Forms.ToolStripMenuItem();
            this.miEditNotes = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.miOpenInPsd = new System.Windows.Forms.ToolStripMenuItem();
            this.miOpenInPsp = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.miCopyTo = new System.Windows.Forms.ToolStripMenuItem();
            this.miFavorites = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.miRotateClockwise = new System.Windows.Forms.ToolStripMenuItem();
            this.miRotateCounterClockwise = new System.Windows.Forms.ToolStripMenuItem();
            this.miFlipVertical = new System.Windows.Forms.ToolStripMenuItem();
            this.miFlipHorizontal = new System.Windows.Forms.ToolStripMenuItem();
            this.miResetTransform = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.miCopyImage = new System.Windows.Forms.ToolStripMenuItem();
            this.miPrintImage = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTipBalloon = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.printDocument = new System.Drawing.Printing.PrintDocument();
            this.printDialog = new System.Windows.Forms.PrintDialog();
            this.lblPleaseWait = new System.Windows.Forms.Label();
            this.pnToolbar = new System.Windows.Forms.Panel();
            this.lblSpace = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tbKeywords = new System.Windows.Forms.TextBox();
            this.btnConfirm = new System.Windows.Forms.Button();
            this.btnUndo = new System.Windows.Forms.Button();
            this.pnColor = new System.Windows.Forms.Panel();
            this.lblHint = new System.Windows.Forms.Label();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip.SuspendLayout();
            this.pnToolbar.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miShowInfo,
            this.miKeywordByName,
            this.miEditNotes,
            this.toolStripSeparator1,
            this.miOpenInPsd,
            this.miOpenInPsp,
            this.toolStripSeparator4,
            this.miCopyTo,
            this.miFavorites,
            this.toolStripSeparator2,
            this.miRotateClockwise,
            this.miRotateCounterClockwise,
            this.miFlipVertical,
            this.miFlipHorizontal,
            this.miResetTransform,
            this.toolStripSeparator3,
            this.miCopyImage,
            this.miPrintImage});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(276, 364);
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuStrip_Opening);
            // 
            // miShowInfo
            // 
            this.miShowInfo.Name = "miShowInfo";
            this.miShowInfo.Size = new System.Drawing.Size(275, 24);
            this.miShowInfo.Text = "File Information";
            this.miShowInfo.Click += new System.EventHandler(this.MiShowInfo_Click);
            // 
            // miKeywordByName
            // 
            this.miKeywordByName.Name = "miKeywordByName";
            this.miKeywordByName.Size = new System.Drawing.Size(275, 24);
            this.miKeywordByName.Text = "Keyword By Name";
            this.miKeywordByName.Click += new System.EventHandler(this.MiKeywordByName_Click);
            // 
            // miEditNotes
            // 
            this.miEditNotes.Name = "miEditNotes";
            this.miEditNotes.Size = new System.Drawing.Size(275, 24);
            this.miEditNotes.Text = "Edit Notes";
            this.miEditNotes.Click += new System.EventHandler(this.MiEditNotes_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(272, 6);
            // 
            // miOpenInPsd
            // 
            this.miOpenInPsd.Name = "miOpenInPsd";
            this.miOpenInPsd.Size = new System.Drawing.Size(275, 24);
            this.miOpenInPsd.Text = "Open in Pro-Stitcher Designer";
            this.miOpenInPsd.Click += new System.EventHandler(this.MiOpenInPsd_Click);
            // 
            // miOpenInPsp
            // 
            this.miOpenInPsp.Name = "miOpenInPsp";
            this.miOpenInPsp.Size = new System.Drawing.Size(275, 24);
            this.miOpenInPsp.Text = "Open in Pro-Stitcher Premium";
            this.miOpenInPsp.Click += new System.EventHandler(this.MiOpenInPsp_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(272, 6);
            // 
            // miCopyTo
            // 
            this.miCopyTo.Name = "miCopyTo";
            this.miCopyTo.Size = new System.Drawing.Size(275, 24);
            this.miCopyTo.Text = "Copy File to...";
            this.miCopyTo.Click += new System.EventHandler(this.MiCopyTo_Click);
            // 
            // miFavorites
            // 
            this.miFavorites.Name = "miFavorites";
            this.miFavorites.Size = new System.Drawing.Size(275, 24);
            this.miFavorites.Text = "miFavorites";
            this.miFavorites.Click += new System.EventHandler(this.MiFavorites_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(272, 6);
            // 
            // miRotateClockwise
            // 
            this.miRotateClockwise.Name = "miRotateClockwise";
            this.miRotateClockwise.Size = new System.Drawing.Size(275, 24);
            this.miRotateClockwise.Text = "Rotate Clockwise";
            this.miRotateClockwise.Click += new System.EventHandler(this.MiRotateClockwise_Click);
            // 
            // miRotateCounterClockwise
            // 
            this.miRotateCounterClockwise.Name = "miRotateCounterClockwise";
            this.miRotateCounterClockwise.Size = new System.Drawing.Size(275, 24);
            this.miRotateCounterClockwise.Text = "Rotate Counterclockwise";
            this.miRotateCounterClockwise.Click += new System.EventHandler(this.MiRotateCounterClockwise_Click);
            // 
            // miFlipVertical
            // 
            this.miFlipVertical.Name = "miFlipVertical";
            this.miFlipVertical.Size = new System.Drawing.Size(275, 24);
            this.miFlipVertical.Text = "Flip Vertically";
            this.miFlipVertical.Click += new System.EventHandler(this.MiFlipVertical_Click);
            // 
            // miFlipHorizontal
            // 
            this.miFlipHorizontal.Name = "miFlipHorizontal";
            this.miFlipHorizontal.Size = new System.Drawing.Size(275, 24);
            this.miFlipHorizontal.Text = "Flip Horizontally";
            this.miFlipHorizontal.Click += new System.EventHandler(this.MiFlipHorizontal_Click);
            // 
            // miResetTransform
            // 
            this.miResetTransform.Name = "miResetTransform";
            this.miResetTransform.Size = new System.Drawing.Size(275, 24);
            this.miResetTransform.Text = "Reset Modifications";
            this.miResetTransform.Click += new System.EventHandler(this.MiResetTransform_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(272, 6);
            // 
            // miCopyImage
            // 
            this.miCopyImage.Name = "miCopyImage";
            this.miCopyImage.Size = new System.Drawing.Size(275, 24);
            this.miCopyImage.Text = "Copy Image";
            this.miCopyImage.Click += new System.EventHandler(this.MiCopyImage_Click);
            // 
            // miPrintImage
            // 
            this.miPrintImage.Name = "miPrintImage";
            this.miPrintImage.Size = new System.Drawing.Size(275, 24);
            this.miPrintImage.Text = "Print Image...";
            this.miPrintImage.Click += new System.EventHandler(this.MiPrintImage_Click);
            // 
            // toolTipBalloon
            // 
            this.toolTipBalloon.IsBalloon = true;
            this.toolTipBalloon.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.toolTipBalloon.ToolTipTitle = "Changes Applied";
            // 
            // printDocument
            // 
            this.printDocument.OriginAtMargins = true;
            this.printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.PrintDocument_PrintPage);
            // 
            // printDialog
            // 
            this.printDialog.Document = this.printDocument;
            this.printDialog.UseEXDialog = true;
            // 
            // lblPleaseWait
            // 
            this.lblPleaseWait.AutoSize = true;
            this.lblPleaseWait.Location = new System.Drawing.Point(310, 268);
            this.lblPleaseWait.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblPleaseWait.Name = "lblPleaseWait";
            this.lblPleaseWait.Size = new System.Drawing.Size(106, 23);
            this.lblPleaseWait.TabIndex = 0;
            this.lblPleaseWait.Text = "Please wait...";
            this.lblPleaseWait.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnToolbar
            // 
            this.pnToolbar.AutoSize = true;
            this.pnToolbar.Controls.Add(this.lblSpace);
            this.pnToolbar.Controls.Add(this.panel1);
            this.pnToolbar.Controls.Add(this.pnColor);
            this.pnToolbar.Controls.Add(this.lblHint);
            this.pnToolbar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnToolbar.Location = new System.Drawing.Point(0, 442);
            this.pnToolbar.Margin = new System.Windows.Forms.Padding(4);
            this.pnToolbar.Name = "pnToolbar";
            this.pnToolbar.Size = new System.Drawing.Size(601, 140);
            this.pnToolbar.TabIndex = 1;
            // 
            // lblSpace
            // 
            this.lblSpace.AutoEllipsis = true;
            this.lblSpace.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblSpace.Enabled = false;
            this.lblSpace.Location = new System.Drawing.Point(0, 58);
            this.lblSpace.Margin = new System.Windows.Forms.Padding(0);
            this.lblSpace.Name = "lblSpace";
            this.lblSpace.Size = new System.Drawing.Size(601, 12);
            this.lblSpace.TabIndex = 1;
            this.lblSpace.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tbKeywords);
            this.panel1.Controls.Add(this.btnConfirm);
            this.panel1.Controls.Add(this.btnUndo);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 29);
            this.panel1.Margin = new System.Windows.Forms.Padding(2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(601, 29);
            this.panel1.TabIndex = 2;
            // 
            // tbKeywords
            // 
            this.tbKeywords.CharacterCasing = System.Windows.Forms.CharacterCasing.Lower;
            this.tbKeywords.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbKeywords.Enabled = false;
            this.tbKeywords.Location = new System.Drawing.Point(0, 0);
            this.tbKeywords.Margin = new System.Windows.Forms.Padding(0);
            this.tbKeywords.Name = "tbKeywords";
            this.tbKeywords.Size = new System.Drawing.Size(533, 30);
            this.tbKeywords.TabIndex = 0;
            this.tbKeywords.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TbKeywords_KeyDown);
            // 
            // btnConfirm
            // 
            this.btnConfirm.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnConfirm.Image = global::BravoRa.Properties.Resources.ButtonSearch;
            this.btnConfirm.Location = new System.Drawing.Point(533, 0);
            this.btnConfirm.Margin = new System.Windows.Forms.Padding(0);
            this.btnConfirm.Name = "btnConfirm";
            this.btnConfirm.Size = new System.Drawing.Size(34, 29);
            this.btnConfirm.TabIndex = 1;
            this.btnConfirm.UseVisualStyleBackColor = true;
            this.btnConfirm.Click += new System.EventHandler(this.BtnConfirm_Click);
            // 
            // btnUndo
            // 
            this.btnUndo.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnUndo.Image = global::BravoRa.Properties.Resources.ButtonUndo;
            this.btnUndo.Location = new System.Drawing.Point(567, 0);
            this.btnUndo.Margin = new System.Windows.Forms.Padding(4);
            this.btnUndo.Name = "btnUndo";
            this.btnUndo.Size = new System.Drawing.Size(34, 29);
            this.btnUndo.TabIndex = 2;
            this.btnUndo.UseVisualStyleBackColor = true;
            this.btnUndo.Click += new System.EventHandler(this.BtnUndo_Click);
            // 
            // pnColor
            // 
            this.pnColor.AutoScroll = true;
            this.pnColor.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnColor.Location = new System.Drawing.Point(0, 70);
            this.pnColor.Margin = new System.Windows.Forms.Padding(4);
            this.pnColor.Name = "pnColor";
            this.pnColor.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.pnColor.Size = new System.Drawing.Size(601, 70);
            this.pnColor.TabIndex = 2;
            // 
            // lblHint
            // 
            this.lblHint.AutoEllipsis = true;
            this.lblHint.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblHint.Enabled = false;
            this.lblHint.Location = new System.Drawing.Point(0, 0);
            this.lblHint.Margin = new System.Windows.Forms.Padding(0);
            this.lblHint.Name = "lblHint";
            this.lblHint.Size = new System.Drawing.Size(601, 29);
            this.lblHint.TabIndex = 0;
            this.lblHint.Text = "Enter or change the keywords, separated by space:";
            this.lblHint.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pictureBox
            // 
            this.pictureBox.ContextMenuStrip = this.contextMenuStrip;
            this.pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox.Location = new System.Drawing.Point(0, 0);
            this.pictureBox.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(601, 442);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox.TabIndex = 20;
            this.pictureBox.TabStop = false;
            // 
            // PreviewForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(601, 582);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.pnToolbar);
            this.Controls.Add(this.lblPleaseWait);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MinimumSize = new System.Drawing.Size(160, 172);
            this.Name = "PreviewForm";
            this.Text = "PreviewForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PreviewForm_FormClosing);
            this.Load += new System.EventHandler(this.PreviewForm_Load);
            this.contextMenuStrip.ResumeLayout(false);
            this.pnToolbar.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Label lblPleaseWait;
        private Panel pnToolbar;
        private Label lblHint;
        private PictureBox pictureBox;
        private Label lblSpace;
        private Panel panel1;
        /// <summary>
        /// Starts disabled and lowercases everything typed; Load enables it once the image is
        /// built.
        /// </summary>
        private TextBox tbKeywords;
        private Button btnConfirm;
        private Button btnUndo;
        /// <summary>
        /// Filled with colour swatches at runtime and scrolls when they overflow its width.
        /// </summary>
        private Panel pnColor;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem miCopyTo;
        /// <summary>
        /// Balloon tooltip whose title is switched between applied and reverted at runtime.
        /// </summary>
        private ToolTip toolTipBalloon;
        private ToolStripMenuItem miFavorites;
        private ToolStripMenuItem miShowInfo;
        private ToolStripSeparator toolStripSeparator1;
        private ToolTip toolTip;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem miRotateClockwise;
        private ToolStripMenuItem miRotateCounterClockwise;
        private ToolStripMenuItem miCopyImage;
        private ToolStripMenuItem miPrintImage;
        private System.Drawing.Printing.PrintDocument printDocument;
        private PrintDialog printDialog;
        private ToolStripMenuItem miFlipVertical;
        private ToolStripMenuItem miFlipHorizontal;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem miEditNotes;
        private ToolStripMenuItem miResetTransform;
        private ToolStripMenuItem miOpenInPsd;
        private ToolStripMenuItem miOpenInPsp;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem miKeywordByName;
    }
}
