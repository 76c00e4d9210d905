/*
 * Implements the whiteboard's drawing logic on two stacked surfaces: an InkCanvas that collects
 * pen strokes in pen mode, and a Canvas that holds every finished item as a child element. Each
 * collected stroke becomes a filled Path on the Canvas, and text boxes are created there by a
 * left-button press and release. Undo, erase and clear therefore work only on the Canvas's child
 * list. The Status property decides which surface is visible and focused. ResetDeleteEnabled must
 * run after every change to the child list to keep the undo, clear and erase buttons in step.
 * Paging saves the child list for each page number and restores it when the user returns to that
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Theme.Controls
{
    public partial class WhiteBoard : UserControl
    {
        static readonly Brush TransparentBrush = Brushes.Transparent;
        /// <summary>
        /// Its alpha of 1 makes this brush nearly invisible while still giving the Canvas a painted
        /// background in erase and text modes.
        /// </summary>
        static readonly Brush EditBackgroundBrush = new SolidColorBrush(Color.FromArgb(1,255,255,255));
        /// <summary>
        /// Loaded from a pack resource when the class is first used, and shown as the cursor in
        /// erase mode.
        /// </summary>
        static readonly Cursor DeleteCursor = new Cursor(Application.GetResourceStream(new Uri("pack://Application:,,,/Theme;component/Image/eraser.cur")).Stream);

        WhiteBoardStatus status;
        /// <summary>
        /// Pen and text settings start at the values pre-checked in the popups (5 and 30, black)
        /// and change only through the popup clicks.
        /// </summary>
        double PenLength = 5.0;
        Color PenColor = Colors.Black;
        double CharSize = 30.0;
        Color CharColor = Colors.Black;

        public WhiteBoardStatus Status
        {
            get { return status; }
            // Only PenDrawing shows the InkCanvas, which lies above the Canvas in the grid and so
            // takes the mouse. Every other mode hides it so that presses reach the Canvas and its
            // children. Any other value is stored but changes nothing.
            set
            {
                status = value;
                switch (value)
                {
                    case WhiteBoardStatus.None:
                        inkcanvas.Visibility = Visibility.Hidden;
                        canvas.Background = TransparentBrush;
                        canvas.Cursor = Cursors.Arrow;
                        canvas.Focus();
                        break;
                    case WhiteBoardStatus.Deleting:
                        inkcanvas.Visibility = Visibility.Hidden;
                        canvas.Background = EditBackgroundBrush;
                        canvas.Cursor = DeleteCursor;
                        canvas.Focus();
                        break;
                    case WhiteBoardStatus.PenDrawing:
                        inkcanvas.Visibility = Visibility.Visible;
                        canvas.Background = TransparentBrush;
                        canvas.Cursor = Cursors.Arrow;
                        inkcanvas.Focus();
                        break;
                    case WhiteBoardStatus.TextBoxDrawing:
                        inkcanvas.Visibility = Visibility.Hidden;
                        canvas.Background = EditBackgroundBrush;
                        canvas.Cursor = Cursors.IBeam;
                        canvas.Focus();
                        break;
                    default:
                        break;
                }
            }
        }

        public WhiteBoard()
        {
            InitializeComponent();
            // Applies the pen settings once, so strokes drawn before any popup click use the
            // 5-wide black default.
            Loaded += (sender, e) => { ResetPen(); };
        }

        private void MouseButton_Click(object sender, RoutedEventArgs e)
        {
            Status = WhiteBoardStatus.None;
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            Status = WhiteBoardStatus.Deleting;
        }

        private void RevokeButton_Click(object sender, RoutedEventArgs e)
        {
            // Undo removes the last child, which is the newest item because items are always
            // appended. Its handlers are detached so the element no longer calls back into this
            // control.
            if (canvas.Children.Count <= 0)
                return;
            UIElement element = canvas.Children[canvas.Children.Count - 1];
            canvas.Children.Remove(element);
            element.MouseMove -= UIElement_MouseMove;
            if (element is TextBox textBox)
                textBox.LostFocus -= TextBox_LostFocus;
            ResetDeleteEnabled();
        }

        private void UIElement_MouseMove(object sender, MouseEventArgs e)
        {
            // Erasing works by dragging: each Path or TextBox fires this while the pointer crosses
            // it with the left button held. The Contains check ignores elements that are already
            // removed.
            if (Status == WhiteBoardStatus.Deleting && e.LeftButton == MouseButtonState.Pressed)
            {
                if (sender is UIElement element && canvas.Children.Contains(element))
                {
                    canvas.Children.Remove(element);
                    element.MouseMove -= UIElement_MouseMove;
                    if (element is TextBox textBox)
                        textBox.LostFocus -= TextBox_LostFocus;

                    ResetDeleteEnabled();
                }
            }
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            // Clear empties both surfaces. ResetDeleteEnabled then disables the buttons and, if
            // erase mode was on, returns to None.
            if (inkcanvas.Strokes != null)
                inkcanvas.Strokes.Clear();
            canvas.Children.Clear();
            ResetDeleteEnabled();
        }

        private void ResetDeleteEnabled()
        {
            // Undo, clear and erase are usable only while the current page has at least one item.
            // A page emptied while erasing falls back to None, so the eraser cursor is not left
            // active.
            bool enabled = canvas.Children.Count > 0;
            btnRevoke.IsEnabled = btnClear.IsEnabled = btnDelete.IsEnabled = enabled;
            if (!enabled && Status == WhiteBoardStatus.Deleting)
                Status = WhiteBoardStatus.None;
        }

        private void StartPen_Click(object sender, RoutedEventArgs e)
        {
            Status = WhiteBoardStatus.PenDrawing;
            popupPen.IsOpen = true;
        }

        private void ChangePenLength_Click(object sender, RoutedEventArgs e)
        {
            // CommandParameter carries the width as a double from the XAML, and anything else is
            // ignored. ResetPen rebuilds the drawing attributes so the next stroke uses the new
            // width.
            if (sender is RadioButton radio)
            {
                if (radio.CommandParameter is double length)
                {
                    PenLength = length;
                    ResetPen();
                }
            }
        }

        private void ChangePenColor_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton radio)
            {
                if (radio.CommandParameter is Color color)
                {
                    PenColor = color;
                    // The four width previews in the popup are repainted in the chosen colour.
                    borderpl1.Background = borderpl2.Background = borderpl3.Background = borderpl4.Background = new SolidColorBrush(color);
                    ResetPen();
                }
            }
        }

        private void ResetPen()
        {
            // Width and Height both take PenLength, so the tip is round with that diameter.
            inkcanvas.DefaultDrawingAttributes = new DrawingAttributes() { Color = PenColor, Width = PenLength, Height = PenLength, IsHighlighter = false };
        }

        private void InkCanvas_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            // Each stroke's outline geometry is filled with PenColor, which matches the pen
            // because ResetPen runs on every change. The InkCanvas is then emptied, so it holds
            // only the stroke in progress and the Canvas owns the finished ones.
            if (inkcanvas.Strokes != null && inkcanvas.Strokes.Count > 0)
            {
                foreach (var v in inkcanvas.Strokes)
                {
                    Path path = new Path
                    {
                        Data = v.GetGeometry(),
                        Fill = new SolidColorBrush(PenColor)
                    };
                    _ = canvas.Children.Add(path);
                    path.MouseMove += UIElement_MouseMove;
                }
                inkcanvas.Strokes.Clear();
                ResetDeleteEnabled();
            }
        }

        private void StartChar_Click(object sender, RoutedEventArgs e)
        {
            Status = WhiteBoardStatus.TextBoxDrawing;
            popupChar.IsOpen = true;
        }

        private Point TBXStartPoint;

        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Status != WhiteBoardStatus.TextBoxDrawing)
                return;
            // Only text mode records the press point; the release handler pairs it with the
            // release point to place the box.
            TBXStartPoint = e.GetPosition(canvas);
        }

        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Status != WhiteBoardStatus.TextBoxDrawing)
                return;
            Point point = e.GetPosition(canvas);
            // The box takes the dragged size but is never less than 200 wide or CharSize + 5 high.
            // Its top-left corner uses the smaller value of each coordinate, so a drag in any
            // direction works. Example: press at (100,50), release at (40,60), CharSize 30 gives
            // width max(200,60)=200, height max(35,10)=35, left 40, top 50. A plain click gives a
            // 200 by 35 box at the click point.
            double width = Math.Max(200, Math.Abs(point.X - TBXStartPoint.X));
            double height = Math.Max(CharSize + 5, Math.Abs(point.Y - TBXStartPoint.Y));
            SolidColorBrush brush = new SolidColorBrush(CharColor);
            TextBox textbox = new TextBox()
            {
                MinWidth = width,
                MinHeight = height,
                FontSize = CharSize,
                Foreground = brush,
                BorderBrush = brush,
                CaretBrush = brush,
                AcceptsReturn = true,
                TextWrapping = TextWrapping.Wrap,
                IsEnabled = true,
            };
            Canvas.SetTop(textbox, Math.Min(TBXStartPoint.Y, point.Y));
            Canvas.SetLeft(textbox, Math.Min(TBXStartPoint.X, point.X));
            _ = canvas.Children.Add(textbox);
            // Focus lets the user type at once. If the box is left empty when focus moves away,
            // TextBox_LostFocus deletes it.
            textbox.Focus();
            textbox.LostFocus += TextBox_LostFocus;
            textbox.MouseMove += UIElement_MouseMove;
            ResetDeleteEnabled();
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // Only an empty box still on the Canvas is removed, so a box already erased or
                // undone is skipped.
                if (string.IsNullOrEmpty(textBox.Text) && canvas.Children.Contains((textBox)))
                {
                    canvas.Children.Remove(textBox);
                    textBox.LostFocus -= TextBox_LostFocus;
                    textBox.MouseMove -= UIElement_MouseMove;
                    ResetDeleteEnabled();
                }
            }
        }

        private void ChangeCharSize_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton radio)
            {
                if (radio.CommandParameter is double size)
                {
                    // Text size and colour affect only boxes created afterwards; existing boxes
                    // keep theirs.
                    CharSize = size;
                }
            }
        }

        private void ChangeCharColor_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton radio)
            {
                if (radio.CommandParameter is Color color)
                {
                    CharColor = color;
                }
            }
        }

        /// <summary>
        /// Holds the saved children of each page that has been left, keyed by page number starting
        /// at 1. The current page's items live only in canvas.Children.
        /// </summary>
        Dictionary<int, List<UIElement>> Pages = new Dictionary<int, List<UIElement>>();
        private int pageIndex = 1;

        public int PageIndex
        {
            get { return pageIndex; }
            set
            {
                // The live children are copied into a new list before the clear, so the list saved
                // for the old page is not the collection being emptied. Elements keep their
                // handlers, so undo and erase work on them again after a restore. A page never
                // visited starts empty. Example: on page 1 with two items, Down saves both under
                // key 1 and shows an empty page 2; Up saves page 2 and re-adds the two items.
                List<UIElement> uiElements = new List<UIElement>();
                foreach (UIElement el in canvas.Children)
                {
                    uiElements.Add(el);
                }
                Pages[pageIndex] = uiElements;
                canvas.Children.Clear();
                pageIndex = value;
                tbxIndex.Text = value.ToString();
                if (Pages.ContainsKey(pageIndex))
                {
                    foreach (var el in Pages[pageIndex])
                    {
                        canvas.Children.Add(el);
                    }
                }
                // Up is disabled on page 1.
                btnUp.IsEnabled = pageIndex > 1;
                ResetDeleteEnabled();
            }
        }

        public bool ShowPage
        {
            get
            {
                return gridpage.Visibility == Visibility.Visible;
            }
            set
            {
                gridpage.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void Up_Click(object sender, RoutedEventArgs e)
        {
            PageIndex = pageIndex - 1;
        }

        private void Down_Click(object sender, RoutedEventArgs e)
        {
            PageIndex = pageIndex + 1;
        }
    }
}
