/*
 * Colors an Entry's text to show whether it holds a number within optional bounds. Attaching
 * subscribes TextChanged_Handler to the entry. Every text change re-parses the whole new text, as
 * a double when AllowDecimal is set and as a long otherwise, then checks it against MinimumValue
 * and MaximumValue where their enable flags are on. The result only sets TextColor: Color.Default
 * when valid and in range, InvalidColor otherwise; the text itself is never altered or rejected.
 * The bounds, flags and color are bindable properties, so they can be set from XAML or bindings.
 */
using System;
using Xamarin.Forms;

namespace DorviRen.Behaviors
{
    public class NumericEntryBehavior : BindableBehavior<Entry>
    {
        bool bStopTimer = true;

        /// <summary>
        /// When false, text is parsed as a whole number, so "2.5" counts as invalid even if it lies
        /// within the bounds.
        /// </summary>
        public static readonly BindableProperty AllowDecimalProperty = BindableProperty.Create(
                                                    nameof(AllowDecimal),
                                                    typeof(bool),
                                                    typeof(NumericEntryBehavior),
                                                    false);

        public static readonly BindableProperty InvalidColorProperty = BindableProperty.Create(
                                                    nameof(InvalidColor),
                                                    typeof(Color),
                                                    typeof(NumericEntryBehavior),
                                                    Color.Red);

        /// <summary>
        /// Both enable flags default to true, so an entry with no settings accepts 0 through 100
        /// inclusive.
        /// </summary>
        public static readonly BindableProperty MinimumValueEnableProperty = BindableProperty.Create(
                                                    nameof(MinimumValueEnable),
                                                    typeof(bool),
                                                    typeof(NumericEntryBehavior),
                                                    true);

        public static readonly BindableProperty MinimumValueProperty = BindableProperty.Create(
                                                    nameof(MinimumValue),
                                                    typeof(double),
                                                    typeof(NumericEntryBehavior),
                                                    0.0d);

        public static readonly BindableProperty MaximumValueEnableProperty = BindableProperty.Create(
                                                    nameof(MaximumValueEnable),
                                                    typeof(bool),
                                                    typeof(NumericEntryBehavior),
                                                    true);

        public static readonly BindableProperty MaximumValueProperty = BindableProperty.Create(
                                                    nameof(MaximumValue),
                                                    typeof(double),
                                                    typeof(NumericEntryBehavior),
                                                    100.0d);

        public bool AllowDecimal
        {
            get { return (bool)GetValue(AllowDecimalProperty); }
            set { SetValue(AllowDecimalProperty, value); }
        }

        public Color InvalidColor
        {
            get { return (Color)GetValue(InvalidColorProperty); }
            set { SetValue(InvalidColorProperty, value); }
        }

        public bool MinimumValueEnable
        {
            get { return (bool)GetValue(MinimumValueEnableProperty); }
            set { SetValue(MinimumValueEnableProperty, value); }
        }

        public double MinimumValue
        {
            get { return (double)GetValue(MinimumValueProperty); }
            set { SetValue(MinimumValueProperty, value); }
        }

        public bool MaximumValueEnable
        {
            get { return (bool)GetValue(MaximumValueEnableProperty); }
            set { SetValue(MaximumValueEnableProperty, value); }
        }

        public double MaximumValue
        {
            get { return (double)GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }

        /// <summary>
        /// Results of the most recent check; the handler resets the two flags at the start of each
        /// call, so nothing carries over between edits.
        /// </summary>
        bool isValidNumber = false;
        bool isNumberInRange = false;
        double dNewValue = 0.0d;
        long lNewValue = 0;

        /// <summary>
        /// Only the subscription happens here; text already in the entry is not checked until its
        /// first change.
        /// </summary>
        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += TextChanged_Handler;

            base.OnAttachedTo(bindable);
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bStopTimer = true;

            base.OnDetachingFrom(bindable);
        }

        protected virtual void TextChanged_Handler(object sender, TextChangedEventArgs e)
        {
            isValidNumber = false;
            isNumberInRange = false;

            if (AllowDecimal)
            {
                // Double.TryParse with no format arguments follows the current culture, so the
                // decimal separator depends on the device locale; empty or non-numeric text fails
                // and leaves the number invalid.
                isValidNumber = Double.TryParse(e.NewTextValue, out dNewValue);
            }
            else
            {   
                isValidNumber = Int64.TryParse(e.NewTextValue, out lNewValue);
                if (isValidNumber)
                {
                    // The long is widened to double so both parse paths share the range checks
                    // below.
                    dNewValue = lNewValue;
                }
            }

            if (isValidNumber)
            {
                if (MinimumValueEnable)
                {
                    // The comparisons are strict, so a value equal to a bound is in range; with
                    // MinimumValue 0, "0" passes.
                    if (dNewValue < MinimumValue)
                    {
                        isNumberInRange = false;
                    }
                    else
                    {
                        isNumberInRange = true;
                    }
                }

                // The maximum is checked only if the minimum passed or is disabled, so a failed
                // minimum is never overwritten as in range. With bounds 0 and 100, "-5" fails the
                // minimum and skips this test, staying invalid; "150" passes the minimum, then
                // fails here.
                if (MaximumValueEnable && (isNumberInRange || !MinimumValueEnable))
                {
                    if (dNewValue > MaximumValue)
                    {
                        isNumberInRange = false;
                    }
                    else
                    {
                        isNumberInRange = true;
                    }
                }

                // With both bounds disabled, any parsable number counts as in range.
                if(!MinimumValueEnable && !MaximumValueEnable)
                {
                    isNumberInRange = true;
                }
            }

            // sender is the Entry whose TextChanged fired, so each attached entry is colored on
            // its own.
            if (isValidNumber && isNumberInRange)
            {
                (sender as Entry).TextColor = Color.Default;
            }
            else
            {
                (sender as Entry).TextColor = InvalidColor;
            }
        }
    }
}
