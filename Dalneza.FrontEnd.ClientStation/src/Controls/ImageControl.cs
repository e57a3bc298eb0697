/*
 * A control that paints an Image and/or an Icon scaled by ImageSizeMode and positioned by
 * ImageAlignment. The Image setter caches the width/height ratio in xyRelation, which OnPaint and
 * the preferred-size helpers read back. OnPaint computes a drawing rectangle from the client area,
 * and AdjustRectangle then offsets it for the chosen alignment. Every appearance setter
 * invalidates the control, so the next paint picks up the change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	/// <summary>
	/// Represents an ImageControl.
	/// </summary>
	public class ImageControl : Control
	{

		private System.ComponentModel.Container _components;
		/// <summary>
		/// Width divided by height of the current image, for example 4 for a 400x100 image; 0 when
		/// there is no image or its height is 0.
		/// </summary>
		private float xyRelation;
		private System.Drawing.Icon _icon;
		private System.Drawing.Image _image;

		private ImageControlSizeMode	_imageSizeMode;
		/// <summary>
		/// Read by AdjustRectangle to offset the drawing rectangle horizontally and vertically.
		/// </summary>
		private ContentAlignment		_imageAlignment	= ContentAlignment.MiddleCenter;
		
		/// <summary>
		/// Set on the Graphics only for the duration of OnPaint and restored afterwards.
		/// </summary>
		[Category("ImageControl")]
		[Description("Determines 2D drawing interpolation mode of the image within the ImageControl.")]
		[DefaultValue(InterpolationMode.HighQualityBilinear)]
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		public InterpolationMode ImageInterpolationMode { get; set; } = InterpolationMode.HighQualityBilinear;

		/// <summary>
		/// Creates a new instance of ImageControl.
		/// </summary>
		public ImageControl()
		{
			InitializeComponent();
			// ResizeRedraw repaints the full area on resize, because the scaled rectangle depends
			// on the whole client size; SupportsTransparentBackColor allows a BackColor with
			// alpha.
			this.SetStyle( ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor , true );
		}

		/// <summary>
		/// Disposes of resources used by this ImageControl.
		/// </summary> 
		protected override void Dispose( bool disposing )
		{
			if (disposing && _components != null)
			{
				_components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			_components = new System.ComponentModel.Container();
		}

		/// <summary>
		/// Specifies an icon if you don't want to use images.
		/// </summary>
		[Category("ImageControl")]
		[Description("The icon displayed in the ImageControl.")]
		[DefaultValue(null)]
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		public Icon Icon
		{
			get
			{
				return _icon;
			}
			set
			{
				// Icons have no cached ratio; in Proportional mode they are drawn square.
				_icon = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Specifies an image.
		/// </summary>
		[Category("ImageControl")]
		[Description("The image displayed in the ImageControl.")]
		[DefaultValue(null)]
		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		public Image Image
		{
			get
			{
				return _image;
			}
			set
			{
				_image = value;
				// The zero-height check keeps the ratio computation from dividing by zero.
				if ( _image != null && _image.Height!=0)
				{
					this.xyRelation = (float)_image.Width/(float)_image.Height;
				}
				else
				{
					xyRelation = 0;
				}
				this.Invalidate();
			}
		}

		/// <summary>
		/// Determines the position of the image in the ImageControl.
		/// </summary>
		[
		Category("ImageControl"),
		DefaultValue(ContentAlignment.MiddleCenter),
		Description("Determines the position of the image in the ImageControl."),
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always)
		]
		public ContentAlignment ImageAlignment 
		{ 
			get 
			{ 
				return _imageAlignment; 
			} 
			set 
			{ 
				_imageAlignment = value; 
				this.Invalidate();
			}
		}

		/// <summary>
		/// Determines how the image is sized within the ImageControl.
		/// </summary>
		[
		Category("ImageControl"),
		DefaultValue( ImageControlSizeMode.Proportional ),
		Description("Determines how the image is sized within the ImageControl."),
		Browsable(true),
		EditorBrowsable(EditorBrowsableState.Always)
		]
		public ImageControlSizeMode ImageSizeMode 
		{ 
			get
			{ 
				return _imageSizeMode; 
			} 
			set 
			{ 
				_imageSizeMode = value; 
				this.Invalidate();
			} 
		}

		/// <summary>
		/// See description in ImageControl.Image.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override Image BackgroundImage 
		{ 
			get 
			{ 
				return base.BackgroundImage; 
			} 
			set 
			{ 
				base.BackgroundImage = value; 
			} 
		}

		/// <summary>
		/// See base definition.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override Font Font 
		{ 
			get 
			{ 
				return base.Font; 
			} 
			set 
			{ 
				base.Font = value; 
			} 
		}

		/// <summary>
		/// See base definition.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override Color ForeColor 
		{ 
			get 
			{ 
				return base.ForeColor; 
			} 
			set 
			{ 
				base.ForeColor = value; 
			} 
		}

		/// <summary>
		/// See base definition.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override string Text 
		{ 
			get 
			{ 
				return base.Text; 
			} 
			set 
			{ 
				base.Text = value; 
			} 
		}

		/// <summary>
		/// Calculates preffered width of this ImageControl.
		/// </summary>
		public int GetPrefferedWidth()
		{
			// Proportional mode with an image returns the width that keeps the ratio at the
			// current height, truncated. For example, height 50 and ratio 4 give 200.
			if( ImageControlSizeMode.Proportional==_imageSizeMode )
			{
				if( xyRelation!=0 )
				{
					float width = this.Height * xyRelation;
					return (int)width;
				}
			}
			else if( ImageControlSizeMode.ProportionalIntegerFactored==this._imageSizeMode && this._image!=null )
			{
				// The largest whole factor that fits both dimensions, but never below 1. For
				// example, a 100x60 control and a 30x20 image give min(3, 3) = 3, so the result is
				// 90.
				int factor=Math.Max( Math.Min( this.Height/this._image.Height, this.Width/this._image.Width ), 1 );
				return this._image.Width*factor;
			}
			// The current Width is returned for other modes, or when no image ratio or image is
			// available.
			return this.Width;
		}
		
		/// <summary>
		/// Calculates preffered height of this ImageControl.
		/// </summary>
		public int GetPrefferedHeight()
		{
			// Unlike GetPrefferedWidth, this branch applies in every mode except
			// ProportionalIntegerFactored. For example, width 200 and ratio 4 give 50.
			if( xyRelation!=0 && ImageControlSizeMode.ProportionalIntegerFactored!=this._imageSizeMode )
			{
				float height=this.Width/xyRelation;
				return (int)height;
			}
			else if( ImageControlSizeMode.ProportionalIntegerFactored==this._imageSizeMode && this._image!=null )
			{
				// Same integer factor as GetPrefferedWidth, applied to the image height.
				int factor=Math.Max( Math.Min( this.Height/this._image.Height, this.Width/this._image.Width ), 1 );
				return this._image.Height*factor;
			}
			return this.Height;
		}

		/// <summary>
		/// See base definition.
		/// </summary>
		protected override void OnPaint( PaintEventArgs pe )
		{
			Graphics gr = pe.Graphics;
			Rectangle rect = this.ClientRectangle;
			// Setting 2D interpolation mode to the one set.
			InterpolationMode interpolationMode=gr.InterpolationMode;
			// The previous mode is saved so it can be restored before base.OnPaint and Paint
			// subscribers run.
			gr.InterpolationMode=ImageInterpolationMode;
			
			// Test if the image has to be drawn.
			if( _image!=null )
			{
				// In modes other than the two proportional ones, rect stays the full client area
				// and the image is stretched to fill it.
				if( ImageControlSizeMode.Proportional == this._imageSizeMode )
				{
					float hw = rect.Height != 0 ? (float)rect.Width / (float)rect.Height : 0.0f;
					
					float width;
					float height;
					
					if( hw < 0.0f || xyRelation < 0.0f )
					{
						height=rect.Height;
						width=height*xyRelation;
						// fit to width
						if( width>rect.Width )
						{
							width=rect.Width;
							height=width/xyRelation;
						}
					}
					else
					{
						// First fit to the full width; if that is too tall, fit to the height
						// instead. For a 200x100 client and a square image, width 200 gives height
						// 200, which is more than 100, so the result is 100x100.
						width=rect.Width;
						height=width/xyRelation;
						if( height>rect.Height )
						{
							height=rect.Height;
							width=height*xyRelation;
						}
					}
				
					// Sizes are truncated to whole pixels; the position is still 0,0 and is set by
					// AdjustRectangle.
					rect.Width=(int)width;
					rect.Height=(int)height;
				}
				else if( ImageControlSizeMode.ProportionalIntegerFactored==this._imageSizeMode )
				{
					// Calculating the factor to multiply with.
					int factor=Math.Max( Math.Min( rect.Height/_image.Height, rect.Width/_image.Width ), 1 );
					// The factor is at least 1, so an image larger than the control keeps its
					// natural size, and alignment may push it partly outside the client area.
					rect.Width=this._image.Width*factor;
					rect.Height =this._image.Height*factor;
				}

				// AdjustRectangle adds offsets to drawing's position, which works here because
				// ClientRectangle starts at 0,0.
				rect = this.AdjustRectangle( this.ClientRectangle, rect );
				gr.DrawImage( this._image, rect );
			}

			// Drawing the icon is similar.
			if( _icon!=null )
			{
				// The icon is sized independently from the full client area; when both an image
				// and an icon are set, the icon is painted over the image.
				rect=this.ClientRectangle;
				if( ImageControlSizeMode.Proportional==this._imageSizeMode )
				{
					// The largest square that fits, so a 200x100 client gives a 100x100 icon.
					int size=Math.Min( rect.Width, rect.Height );
					rect.Width=size;
					rect.Height=size;					
				}
				else if( ImageControlSizeMode.ProportionalIntegerFactored==this._imageSizeMode )
				{
					int factor=Math.Max( Math.Min( rect.Height/this._icon.Height, rect.Width/this._icon.Width ), 1 );
					rect.Width=this._icon.Width*factor;
					rect.Height =this._icon.Height*factor;
				}

				rect = this.AdjustRectangle( this.ClientRectangle, rect );
				gr.DrawIcon( this._icon, rect );
			}
        
			// At design time an empty control shows a red outline, inset by one pixel so the whole
			// frame stays visible; rect is still the client area here.
			if( this._image ==null &&this._icon==null && this.DesignMode ){
				gr.DrawRectangle( System.Drawing.Pens.Red, 
					System.Drawing.Rectangle.Inflate( rect, -1, -1 ) );
			}
			// Restored before base.OnPaint so the Paint event sees the Graphics in its original
			// state.
			gr.InterpolationMode=interpolationMode;
			base.OnPaint( pe );
		}

		/// <summary>
		/// Returns drawing moved to match _imageAlignment within client; the offsets assume drawing
		/// starts at the client origin.
		/// </summary>
		private Rectangle AdjustRectangle( Rectangle client, Rectangle drawing )
		{
			// X 
			if( this._imageAlignment == ContentAlignment.BottomLeft ||
				this._imageAlignment == ContentAlignment.MiddleLeft ||
				this._imageAlignment == ContentAlignment.TopLeft )
			{
				// Left alignment pins the image to the left edge; none of the following horizontal
				// branches match it.
				drawing.X = 0;
			}
			if( this._imageAlignment == ContentAlignment.BottomRight ||
				this._imageAlignment == ContentAlignment.MiddleRight ||
				this._imageAlignment == ContentAlignment.TopRight )
			{
				// Right alignment moves the image by the leftover width. For example, a 200-wide
				// client and a 100-wide image give X = 100.
				drawing.X += client.Width-drawing.Width;
			}
			else if( this._imageAlignment == ContentAlignment.BottomCenter ||
				this._imageAlignment == ContentAlignment.MiddleCenter ||
				this._imageAlignment == ContentAlignment.TopCenter )
			{           
				// Centering uses half the leftover width, so with 200 and 100 X becomes 50; a
				// wider image gets a negative X and is clipped equally on both sides.
				drawing.X += ( client.Width - drawing.Width )/2;
			}

			// Y
			if( this._imageAlignment == ContentAlignment.TopCenter ||
				this._imageAlignment == ContentAlignment.TopLeft ||
				this._imageAlignment == ContentAlignment.TopRight )
			{
				drawing.Y = 0;
			}
			else if( this._imageAlignment == ContentAlignment.BottomCenter ||
				this._imageAlignment == ContentAlignment.BottomLeft ||
				this._imageAlignment == ContentAlignment.BottomRight )
			{
				// Bottom alignment moves the image by the full leftover height.
				drawing.Y += client.Height-drawing.Height;
			}
			else if( this._imageAlignment == ContentAlignment.MiddleCenter ||
				this._imageAlignment == ContentAlignment.MiddleLeft ||
				this._imageAlignment == ContentAlignment.MiddleRight )
			{
				// Middle rows use half the leftover height, rounded down by integer division.
				drawing.Y += ( client.Height - drawing.Height )/2;
			}
			return drawing;
		}
	}
}
