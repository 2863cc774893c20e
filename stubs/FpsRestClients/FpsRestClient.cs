// Stand-in of FpsRestClients, the maker's REST client of the FPS payment service, and of the service itself:
// neither is to be had. The client keeps this POS's sales in memory and answers from them.
using System;
using System.Collections.Generic;
using System.Linq;
using FpsRestClients.Models;

namespace FpsRestClients
{
    /// <summary>The client of the FPS payment service for one POS.</summary>
    public class FpsRestClient
    {
        private readonly Dictionary<string, FpsSaleStatus> _sales = new Dictionary<string, FpsSaleStatus>();

        private readonly string _server;

        /// <summary>The api key, user token, POS key and machine token authorise the calls; the stand-in takes them as they are.</summary>
        public FpsRestClient(string server, string apiKey, string userToken, string posKey, string machineToken)
        {
            this._server = server;
        }

        /// <summary>A new unpaid sale of the sum, with the payload of its QR code.</summary>
        public FpsSaleResponse Sale(decimal sum)
        {
            var token = Guid.NewGuid().ToString("N");

            lock (this._sales)
            {
                this._sales[token] = FpsSaleStatus.Pending;
            }

            return new FpsSaleResponse
            {
                SaleToken = token,
                Payload = $"{this._server}/qr/{token}?sum={sum:0.00}"
            };
        }

        public FpsSaleStatus Status(string saleToken)
        {
            lock (this._sales)
            {
                return saleToken != null && this._sales.TryGetValue(saleToken, out var status) ? status : FpsSaleStatus.NotFound;
            }
        }

        /// <summary>The guest pays the sale in the bank's app.</summary>
        public void Pay(string saleToken) => this.Change(saleToken, FpsSaleStatus.Pending, FpsSaleStatus.Paid);

        /// <summary>Cancels this POS's pending unpaid sale.</summary>
        public FpsResponse Cancel()
        {
            lock (this._sales)
            {
                var token = this._sales.FirstOrDefault(sale => sale.Value == FpsSaleStatus.Pending).Key;

                return this.Change(token, FpsSaleStatus.Pending, FpsSaleStatus.Canceled);
            }
        }

        public FpsReturnResponse Return(string saleToken)
        {
            var response = this.Change(saleToken, FpsSaleStatus.Paid, FpsSaleStatus.Returned);

            return new FpsReturnResponse { Code = response.Code, CodeError = response.CodeError };
        }

        private FpsResponse Change(string saleToken, FpsSaleStatus from, FpsSaleStatus to)
        {
            lock (this._sales)
            {
                var status = this.Status(saleToken);

                if (status == from)
                {
                    this._sales[saleToken] = to;

                    return new FpsResponse { Code = FpsResponseCode.Approved };
                }

                return new FpsResponse
                {
                    Code = FpsResponseCode.Declined,
                    CodeError = status == FpsSaleStatus.NotFound ? FpsResponseCodeError.OperationIsNotFound
                        : status == FpsSaleStatus.Pending ? FpsResponseCodeError.OperationIsNotPaid
                        : FpsResponseCodeError.OperationAlreadyDenied
                };
            }
        }
    }
}

namespace FpsRestClients.Models
{
    public class FpsResponse
    {
        public FpsResponseCode Code { get; set; }

        public FpsResponseCodeError CodeError { get; set; }
    }

    public class FpsReturnResponse : FpsResponse
    {
    }

    public class FpsSaleResponse
    {
        public string SaleToken { get; set; }

        public string Payload { get; set; }
    }

    public enum FpsResponseCode
    {
        Approved,
        Declined,
    }

    public enum FpsResponseCodeError
    {
        NoError,
        OperationAlreadyDenied,
        OperationIsNotFound,
        OperationIsNotPaid,
    }

    public enum FpsSaleStatus
    {
        NotFound,
        Pending,
        Paid,
        Canceled,
        Returned,
    }
}
