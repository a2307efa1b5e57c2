/*
 * Fee schedule data. A root with a numeric code holds fee rows. Each row holds amount, category,
 * start and end dates, an integer status, collection and payment types, bank and cheque details
 * and an index as text. Four notifying visibility flags sit beside these, and the first of them
 * also selects an arrow icon. The copy constructor builds a separate row from an existing one.
 */
using Velvetec.Helpers;
using System;
using System.ComponentModel;

namespace Velvetec.Models
{
    public class FeesModel
    {
        public class FeesResult : INotifyPropertyChanged
        {
            /// <summary>
            /// In this class these backing fields are written only through their properties, so a
            /// notification accompanies every write.
            /// </summary>
            private bool _isLayoutVisible;
            private bool _isCashVisible;
            private bool _isPaidDateTransactionTypeVisible;
            private bool _isStartEndDateVisible;

            public FeesResult()
            {
            }

            /// <summary>
            /// Copies every data property and all four flags, so toggling the new row's flags
            /// leaves feesResult unchanged.
            /// </summary>
            public FeesResult(FeesResult feesResult)
            {
                this.amount = feesResult.amount;
                this.category = feesResult.category;
                this.start_date = feesResult.start_date;
                this.end_date = feesResult.end_date;
                this.fees_status = feesResult.fees_status;
                this.schedule_collection_type = feesResult.schedule_collection_type;
                this.payment_type = feesResult.payment_type;
                this.collection_date = feesResult.collection_date;
                this.index = feesResult.index;
                // The flags go through their setters, raising events on the new object before
                // anything can have subscribed to it.
                this.IsLayoutVisible = feesResult.IsLayoutVisible;
                this.IsCashVisible = feesResult.IsCashVisible;
                this.IsPaidDateTransactionTypeVisible = feesResult.IsPaidDateTransactionTypeVisible;
                this.IsStartEndDateVisible = feesResult.IsStartEndDateVisible;
                this.name_of_bank = feesResult.name_of_bank;
                this.cheque_dd_no = feesResult.cheque_dd_no;
            }

            public string amount { get; set; }
            public string category { get; set; }
            public string start_date { get; set; }
            public string end_date { get; set; }
            /// <summary>
            /// The only integer field in the row; this class does not interpret its values.
            /// </summary>
            public int fees_status { get; set; }
            public string schedule_collection_type { get; set; }
            public string payment_type { get; set; }
            public string collection_date { get; set; }
            public string name_of_bank { get; set; }
            public string cheque_dd_no { get; set; }
            public string index { get; set; }

            public bool IsLayoutVisible
            {
                get { return this._isLayoutVisible; }
                set
                {
                    this._isLayoutVisible = value;
                    this.OnPropertyChanged("IsLayoutVisible");
                    // StateIcon reads IsLayoutVisible, so it is announced too; the other three
                    // flags raise only their own names.
                    this.OnPropertyChanged("StateIcon");
                }
            }

            public bool IsCashVisible
            {
                get { return this._isCashVisible; }
                set
                {
                    this._isCashVisible = value;
                    this.OnPropertyChanged("IsCashVisible");
                }
            }

            public bool IsPaidDateTransactionTypeVisible
            {
                get { return this._isPaidDateTransactionTypeVisible; }
                set
                {
                    this._isPaidDateTransactionTypeVisible = value;
                    this.OnPropertyChanged("IsPaidDateTransactionTypeVisible");
                }
            }

            public bool IsStartEndDateVisible
            {
                get { return this._isStartEndDateVisible; }
                set
                {
                    this._isStartEndDateVisible = value;
                    this.OnPropertyChanged("IsStartEndDateVisible");
                }
            }

            public String StateIcon
            {
                get
                {
                    // A hidden layout gives the down arrow, a visible one gives the up arrow.
                    return !this.IsLayoutVisible ? SVGPaths.ic_downarrow : SVGPaths.ic_uparrow;
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Pairs the numeric code with the fee rows in an observable collection named result.
        /// </summary>
        public class FeesRootObject
        {
            public int code { get; set; }
            public System.Collections.ObjectModel.ObservableCollection<FeesResult> result { get; set; }
        }
    }
}
