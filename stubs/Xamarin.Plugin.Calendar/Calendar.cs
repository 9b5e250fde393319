// Stand-in for the Xamarin.Plugin.Calendar package, which no registry here serves. It shows the
// month of Year/Month (its name in Culture), a tappable cell per day and arrows to the month before
// and after; a tap on a day executes DayTappedCommand with that day's DateTime.
using System;
using System.Globalization;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.Plugin.Calendar.Controls
{
    public class Calendar : ContentView
    {
        int month = DateTime.Today.Month, year = DateTime.Today.Year;
        CultureInfo culture = CultureInfo.CurrentCulture;

        public Calendar()
        {
            Build();
        }

        /// <summary>
        /// These are plain properties, not bindable ones as in the package, so a XAML binding
        /// cannot set them; Day is only recorded and marks no day as selected.
        /// </summary>
        public CultureInfo Culture { get { return culture; } set { culture = value; Build(); } }
        public int Day { get; set; }
        public int Month { get { return month; } set { month = value; Build(); } }
        public int Year { get { return year; } set { year = value; Build(); } }
        public ICommand DayTappedCommand { get; set; }
        /// <summary>
        /// Only the month label, day title and deselected day colours are read, by Build; the other
        /// settings here change nothing, unlike in the package.
        /// </summary>
        public bool ShowYearPicker { get; set; }
        public bool FooterSectionVisible { get; set; }
        public bool DisableSwipeDetection { get; set; }
        public Color DaysTitleColor { get; set; }
        public Color DeselectedDayTextColor { get; set; }
        public Color SelectedDayTextColor { get; set; }
        public Color SelectedTodayTextColor { get; set; }
        public Color TodayFillColor { get; set; }
        public Color TodayTextColor { get; set; }
        public Color MonthLabelColor { get; set; }
        public double DaysTitleHeight { get; set; }
        public float DayViewCornerRadius { get; set; }
        public double DayViewSize { get; set; }
        public Style DaysLabelStyle { get; set; }

        void Build()
        {
            var first = new DateTime(year, month, 1);
            var header = new StackLayout { Orientation = StackOrientation.Horizontal };
            header.Children.Add(Cell("<", () => ShowMonth(first.AddMonths(-1))));
            header.Children.Add(new Label { Text = first.ToString("MMMM yyyy", culture), TextColor = MonthLabelColor });
            header.Children.Add(Cell(">", () => ShowMonth(first.AddMonths(1))));

            var titles = new StackLayout { Orientation = StackOrientation.Horizontal };
            var firstDay = (int)culture.DateTimeFormat.FirstDayOfWeek;
            for (int i = 0; i < 7; i++)
                titles.Children.Add(new Label { Text = culture.DateTimeFormat.AbbreviatedDayNames[(firstDay + i) % 7], TextColor = DaysTitleColor });

            var weeks = new StackLayout();
            StackLayout week = null;
            int column = ((int)first.DayOfWeek - firstDay + 7) % 7;
            for (var date = first; date.Month == month; date = date.AddDays(1))
            {
                if (week == null || column % 7 == 0)
                    weeks.Children.Add(week = new StackLayout { Orientation = StackOrientation.Horizontal });
                var tapped = date;
                week.Children.Add(Cell(date.Day.ToString(culture), () => Tap(tapped)));
                column++;
            }

            var page = new StackLayout();
            page.Children.Add(header);
            page.Children.Add(titles);
            page.Children.Add(weeks);
            Content = page;
        }

        Label Cell(string text, Action tapped)
        {
            var label = new Label { Text = text, TextColor = DeselectedDayTextColor };
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => tapped();
            label.GestureRecognizers.Add(tap);
            return label;
        }

        void ShowMonth(DateTime first)
        {
            year = first.Year;
            Month = first.Month;
        }

        void Tap(DateTime date)
        {
            Day = date.Day;
            if (DayTappedCommand?.CanExecute(date) == true)
                DayTappedCommand.Execute(date);
        }
    }
}
