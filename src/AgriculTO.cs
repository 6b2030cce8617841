/*
 * Plain data classes that carry items, orders and payment details between the app and the backend.
 * OrderServices serializes PreOrderTO and PayOrderTO to JSON for its requests and deserializes its
 * responses into the others. ItemEntryCell reads ItemTO through string binding paths, so renaming
 * a bound property breaks the row display without any compile error.
 */
using System;
using System.Collections.Generic;

namespace AgricultureApp
{
    /// <summary>
    /// One item as returned by SearchItems and shown by ItemEntryCell, which binds TitleList,
    /// PriceUI, AmountUI, AmountTextColor and ThumbnailUrl by name.
    /// </summary>
    public class ItemTO
    {
        public int Id { get; set; }
        public int CardId { get; set; }
        public string Title { get; set; }
        public string TitleMt { get; set; }
        public string TitleList { get; set; }
        public string Descrption { get; set; }
        public string DescriptionMt { get; set; }
        public bool Available { get; set; }
        public int AmountLeft { get; set; }
        public int Amount { get; set; }
        public double Price { get; set; }

        /// <summary>
        /// The price label shows this text; nothing in this class computes it from Price, so the
        /// two can differ unless the code that fills them keeps them in step.
        /// </summary>
        public string PriceUI { get; set; }
        public string AmountUI { get; set; }
        public int Categoryid { get; set; }
        public bool Depositrequired { get; set; }
        public bool ShowPrices { get; set; }
        public double Deposit { get; set; }
        public String Photo { get; set; }
        public string Thumbnail { get; set; }
        public string ThumbnailUrl { get; set; }
        /// <summary>
        /// Bound to the amount label's text color, and the reason this class depends on
        /// Xamarin.Forms.
        /// </summary>
        public Xamarin.Forms.Color AmountTextColor { get; set; }

    }

    public class AgriOrderTO
    {
 
        public int Id { get; set; }
        public DateTime orderedDate { get; set; }
        /// <summary>
        /// Nullable, so a JSON null or a missing paid date deserializes without error.
        /// </summary>
        public DateTime? paidDate { get; set; }
        public double vat { get; set; }
        public double total { get; set; }
        public List<OrderItemTO> lstItems { get; set; }
        public bool collected { get; set; }
        public int status { get; set; }
        public string totalUI { get; set; }
        public string dateUI { get; set; }
        public string orderUI { get; set; }
        public bool Deposit { get; set; }
        public bool boundToDeposit { get; set; }

    }

    public class OrderItemTO
    {
        public int Id { get; set; }
        public int itemID { get; set; }
        public string itemName { get; set; }
        public string itemNameMT { get; set; }
        public int amount { get; set; }
        public float Price { get; set; }
        public string Thumbnail { get; set; }
        public string ThumbnailUrl { get; set; }
        public string photo { get; set; }
        public float Deposit { get; set; }

        public string Title { get; set; }
        public string TitleList { get; set; }
        public string PriceUI { get; set; }
        public string AmountUI { get; set; }
        
    }


    public class PreOrderTO
    {
        /// <summary>
        /// Public fields rather than properties; Newtonsoft still serializes them when AddOrder
        /// posts this object.
        /// </summary>
        public List<OrderItemTO> lstItems;
        public string lang;
    }

    public class ReponseOrderTO
    {
        public int Id;
    }



    public class PayOrderTO
    {
        public int orderID;
        public string lang;
    }

    public class ResponsePayOrderTO
    {
        public string url;
        /// <summary>
        /// PayOrder fills this both on success and on an HTTP 409 Conflict response.
        /// </summary>
        public List<OrderItemTO> failedItems;
    }

    public class PaymentStatusTO
    {
        public int status;
        public DateTime? payment;
    }
}
