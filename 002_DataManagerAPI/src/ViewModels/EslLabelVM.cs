/*
 * Models for drawing and sending Esl label images: payloads naming an Esl serial and template,
 * label models with pixel sizes, template item layouts built from System.Drawing types, colour
 * pairs, a bitmap placed at a point, and sync payloads carrying a bitmap string. EslImageSide is
 * the only class with behavior, a ToString override.
 */
using System;
using System.Collections.Generic;

namespace DataManagerAPI.ViewModels
{
    public class EslPayload
    {
        public string EslSerial { get; set; }
        public string UsageId { get; set; }
        public string TemplateId { get; set; }
        public EslImagePayload DrawingEslImagePayload { get; set; }
    }
    public class EslPreviewPayload
    {
        public string TemplateId { get; set; }
        public string TemplateJsonObject { get; set; }
    }

    #region EslModel 
    /// <summary>
    /// ColorDisplay and EslModelList have no initializers, so both are null until assigned.
    /// </summary>
    public class EslModelDetail
    {
        public List<string> ColorDisplay { get; set; }
        public List<EslModel> EslModelList { get; set; }
    }

    public class EslModel
    {
        public string EslLabelName { get; set; }
        public Dimension Dimension { get; set; }
    }

    /// <summary>
    /// Both sizes default to 0, so a Dimension left unset reports 0 by 0 pixels.
    /// </summary>
    public class Dimension
    {
        public int PixelWidth { get; set; } = 0;
        public int PixelHeight { get; set; } = 0;
    }
    #endregion

    #region EslTemplateDetail

    /// <summary>
    /// Items fall into four lists (column, fixed, custom-field and misc), each null until assigned,
    /// plus a BaseImagePath string.
    /// </summary>
    public class EslTemplateDetail
    {
        public List<EslTemplateItem> ColumnList { get; set; }        
        public List<EslTemplateItem> FixedItemList { get; set; }
        public List<EslTemplateItem> CustomFieldItemList { get; set; }
        public List<EslTemplateItem> MiscItemList { get; set; }
        public string BaseImagePath { get; set; }
    }
    public class EslTemplateItem
    {
        public string Name { get; set; }
        public string Content { get; set; }
        public long CustomFieldId { get; set; }
        public string Currency { get; set; }
        public int Order { get; set; }
        /// <summary>
        /// Point and SizeF are structs, so Coordinates.X or WidthHeight.Width can't be set through
        /// the property. Assign a whole new Point or SizeF instead.
        /// </summary>
        public System.Drawing.Point Coordinates { get; set; }
        public System.Drawing.SizeF WidthHeight { get; set; }
        public System.Drawing.StringAlignment Alignment { get; set; }
        /// <summary>
        /// Font is IDisposable, and this class only holds a reference without disposing it, so
        /// freeing the font stays with whoever created it.
        /// </summary>
        public System.Drawing.Font TextFont { get; set; }
        public EslLinkColor Color { get; set; }
        public EnumItem.EslTemplateItemType Type { get; set; }
        public Relativity RelativePosition { get; set; }
        public Border ElementBorder { get; set; }

        /// <summary>
        /// Names another template item by its Name and the Side of it to place against.
        /// </summary>
        public class Relativity
        {
            public string TemplateItemName { get; set; }
            public EnumItem.EslTemplateItemSide Side { get; set; }
        }
        public class Border
        {
            public int BorderRadius { get; set; }
            public int BorderSize { get; set; }
            public System.Drawing.Drawing2D.DashStyle BorderStyle { get; set; }
            public EnumItem.EslDisplayColor BorderColor { get; set; }
        }
    }
    #endregion

    public class EslLinkColor
    {
        public EnumItem.EslDisplayColor Foreground { get; set; }
        public EnumItem.EslDisplayColor Background { get; set; }
    }

    public class EslImageSide
    {
        public EnumItem.EslDisplayColor Left { get; set; }
        public EnumItem.EslDisplayColor Right { get; set; }

        /// <summary>
        /// Joins the two enum names with " : ", so Left set to A and Right to B prints "A : B".
        /// </summary>
        public override string ToString()
        {
            return this.Left.ToString() + " : " + this.Right.ToString();
        }
    }

    /// <summary>
    /// Stores the bitmap reference and a copy of the Point. It does not dispose the bitmap, so the
    /// code that made it keeps that duty.
    /// </summary>
    public class EslBitmap
    {
        public EslBitmap(System.Drawing.Bitmap BitmapImage, System.Drawing.Point Coordinates)
        {
            this.BitmapImage = BitmapImage;
            this.Coordinates = Coordinates;
        }
        public System.Drawing.Bitmap BitmapImage { get; set; }
        public System.Drawing.Point Coordinates { get; set; }
    }

    public class EslSyncPayload
    {
        public string FfcSerial { get; set; }
        public string EslSerial { get; set; }
        public string BitmapPayload { get; set; }
    }

    public class CounterConfigurationEslPayload
    {
        public string TagSerial { get; set; }
        public string ChipSerial { get; set; }
        public string Command { get; set; }
        public string TagByteString { get; set; }
    }
}
