/*
 * Code-behind for a resource dictionary. Its handler for a canvas's SizeChanged event sizes the
 * canvas's first child rectangle and restarts an endless one-second margin animation, which slides
 * the rectangle from just off the left edge to just past the right edge.
 */
namespace Quaretix.Installer.Bootstrap.Components
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Shapes;
    using System.Windows.Media.Animation;

    public partial class ProgressBar : ResourceDictionary
    {        
        /// <summary>
        /// Runs again on every resize, so the rectangle's width and its travel distance follow the
        /// new canvas width.
        /// </summary>
        private void PART_AnimationCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Canvas canvas = sender as Canvas;

            if (canvas == null || canvas.Children.Count == 0)
            {
                // safety check...
                return;
            }

            // The rectangle is a fifth of the width and the gap a tenth: a 200-wide canvas gives
            // 40 and 20, so the left margin animates from -60 to 220.
            double rectangleWidth = canvas.ActualWidth / 5;
            double space = canvas.ActualWidth / 10;

            Rectangle rect = canvas.Children[0] as Rectangle;

            if (rect == null)
            {
                // safety check...
                return;
            }

            rect.Width = rectangleWidth;

            // remove animation if exists
            rect.BeginAnimation(Rectangle.MarginProperty, null);

            // create new animation
            ThicknessAnimation animation = new ThicknessAnimation(
                new Thickness(-rectangleWidth - space, 0, 0, 0),
                new Thickness(canvas.ActualWidth + space, 0, 0, 0),
                new Duration(new TimeSpan(0, 0, 1)),
                FillBehavior.HoldEnd
            );

            // Forever keeps the sweep looping; HoldEnd would only matter if the clock were
            // stopped.
            animation.RepeatBehavior = RepeatBehavior.Forever;

            // start animation
            rect.BeginAnimation(Rectangle.MarginProperty, animation);


        }
    }
}
