/*
 * Holds a currency code and a price for an audio file tag and reports every change through
 * PropertyChanged. Each setter stores its value and then raises the event with a property name
 * taken from the shared string table. Subscriptions and raising share a single private delegate
 * field.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using IdSharp.Common;
using IdSharp.Tagging.ID3v1;
using IdSharp.Tagging.ID3v2;
using IdSharp.Tagging.ID3v2.Frames;
using IdSharp.Tagging.ID3v2.Frames.Items;
using IdSharp.Tagging.Interfaces;

namespace PriceInfoModel
{
    internal sealed class PriceInformation : INotifyPropertyChanged, IPriceInformation
    {
        /// <summary>
        /// Both accessors are synchronized on the instance, so concurrent subscribe and unsubscribe
        /// calls cannot overwrite each other's combined delegate.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            add { propertyChanged += value; }

            [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
            remove { propertyChanged -= value; }
        }

        public string CurrencyCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return currencyCode; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                currencyCode = value;
                // The event is raised on every assignment, even when the new code equals the old
                // one.
                OnPropertyChanged(Strings.PayloadLoader.LoadDecryptedString(70228));
            }
        }

        public double Price
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return price; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                price = value;
                // The same happens for the price: setting an equal value still notifies listeners.
                OnPropertyChanged(Strings.PayloadLoader.LoadDecryptedString(70256));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PriceInformation()
        {
        }

        private string currencyCode;

        private double price;

        private PropertyChangedEventHandler propertyChanged;
    }
}
