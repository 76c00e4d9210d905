/*
 * Turns Text into a Geometry using the control's font family, style, weight, stretch, size and the
 * display's pixels per DIP, and exposes the result through the read-only TextGeometry so a style
 * can draw it with an outline. The geometry is rebuilt only when Text or StrokeThickness changes,
 * and the font settings are read at that moment.
 */
using System.Windows;
using System.Windows.Controls;

namespace Theme.Controls
{
	/// <summary>
	/// 自定义描边功能的文本块
	/// </summary>
	public class StrokeTextblock : Control
	{
		/// <summary>
		/// 文本内容的依赖属性
		/// </summary>
		public static readonly DependencyProperty TextProperty
			= DependencyProperty.Register("Text", typeof(string), typeof(StrokeTextblock),
				new PropertyMetadata((sender, e) =>
				{
					(sender as StrokeTextblock)?.Redrawing();
				}
				));

		/// <summary>
		/// 文本图形的依赖属性
		/// </summary>
		public static readonly DependencyProperty TextGeometryProperty
			= DependencyProperty.Register("TextGeometry", typeof(System.Windows.Media.Geometry), typeof(StrokeTextblock),
				new PropertyMetadata(null));

		/// <summary>
		/// 描边厚度的依赖属性
		/// </summary>
		public static readonly DependencyProperty StrokeThicknessProperty
			= DependencyProperty.Register("StrokeThickness", typeof(double), typeof(StrokeTextblock),
				new PropertyMetadata(6d, (sender, e) =>
				{
					(sender as StrokeTextblock)?.Redrawing();
				}
				));

		/// <summary>
		/// 静态构造函数
		/// </summary>
		static StrokeTextblock()
		{
			// Makes WPF look up the default style keyed by this type instead of the one for
			// Control.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(StrokeTextblock), new FrameworkPropertyMetadata(typeof(StrokeTextblock)));
		}

		/// <summary>
		/// 文本内容
		/// </summary>
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		/// <summary>
		/// 文本图形
		/// </summary>
		public System.Windows.Media.Geometry TextGeometry
		{
			get { return (System.Windows.Media.Geometry)GetValue(TextGeometryProperty); }
			// The setter is private, so only Redrawing assigns the geometry.
			private set { SetValue(TextGeometryProperty, value); }
		}

		/// <summary>
		/// 描边厚度
		/// </summary>
		public double StrokeThickness
		{
			get { return (double)GetValue(StrokeThicknessProperty); }
			set { SetValue(StrokeThicknessProperty, value); }
		}

		private void Redrawing()
		{
			var text = new System.Windows.Media.FormattedText(Text ?? string.Empty, System.Globalization.CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
				new System.Windows.Media.Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Foreground, System.Windows.Media.VisualTreeHelper.GetDpi(this).PixelsPerDip);
			// Building at the origin places the text's top-left corner at (0, 0) in the geometry's
			// coordinates.
			TextGeometry = text.BuildGeometry(new Point(0, 0));
		}
	}
}
