/*
 * Client proxy for the application's SOAP service, covering four operations: fetching the
 * available SKUs and the config file names as DataSets, and sending error and status reports that
 * return a bool. Each operation has a blocking method and a Begin/End pair; the blocking form
 * calls Invoke, while the async form calls BeginInvoke and its End method collects the reply with
 * EndInvoke. All of them rely on SoapHttpClientProtocol for serialization and transport, and they
 * cast the first element of the result array to the declared return type. The endpoint comes from
 * application configuration when present.
 */
namespace Certes.AuctionSearcher.Client.ServerServicesWS {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using System.Data;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ServicesSoap", Namespace="http://www.vendor.example/auctionsearcher")]
    public class Services : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// The URL is read from the AuctionS.ServerServicesWS.Services app setting each time a
        /// proxy is built; without that setting the proxy points at a local server, so a deployment
        /// must provide the setting to reach a remote one.
        /// </summary>
        public Services() {
            string urlSetting = System.Configuration.ConfigurationSettings.AppSettings["AuctionS.ServerServicesWS.Services"];
            if ((urlSetting != null)) {
                this.Url = urlSetting + "";
            }
            else {
                this.Url = "http://localhost/auctionsearcher/services.asmx";
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/auctionsearcher/GetAvailableSkus", RequestNamespace="http://www.vendor.example/auctionsearcher", ResponseNamespace="http://www.vendor.example/auctionsearcher", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetAvailableSkus() {
            // The argument array is empty because the operation takes no parameters; results[0]
            // holds the deserialized DataSet.
            object[] results = this.Invoke("GetAvailableSkus", new object[0]);
            return ((System.Data.DataSet)(results[0]));
        }
        
        public System.IAsyncResult BeginGetAvailableSkus(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetAvailableSkus", new object[0], callback, asyncState);
        }
        
        public System.Data.DataSet EndGetAvailableSkus(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// Both strings go to the server in the order declared; the bool is whatever the service
        /// returns, and a SOAP fault surfaces as an exception from Invoke rather than as false.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/auctionsearcher/SubmitErrorReport", RequestNamespace="http://www.vendor.example/auctionsearcher", ResponseNamespace="http://www.vendor.example/auctionsearcher", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SubmitErrorReport(string errorMessage, string userMessage) {
            object[] results = this.Invoke("SubmitErrorReport", new object[] {
                        errorMessage,
                        userMessage});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginSubmitErrorReport(string errorMessage, string userMessage, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SubmitErrorReport", new object[] {
                        errorMessage,
                        userMessage}, callback, asyncState);
        }
        
        /// <summary>
        /// asyncResult must be the one returned by BeginSubmitErrorReport on this instance;
        /// EndInvoke waits for completion if the call has not finished.
        /// </summary>
        public bool EndSubmitErrorReport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Same shape as SubmitErrorReport, but it sends a status message instead of an error
        /// message.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/auctionsearcher/SubmitStatusReport", RequestNamespace="http://www.vendor.example/auctionsearcher", ResponseNamespace="http://www.vendor.example/auctionsearcher", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SubmitStatusReport(string statusMessage, string userMessage) {
            object[] results = this.Invoke("SubmitStatusReport", new object[] {
                        statusMessage,
                        userMessage});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginSubmitStatusReport(string statusMessage, string userMessage, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SubmitStatusReport", new object[] {
                        statusMessage,
                        userMessage}, callback, asyncState);
        }
        
        public bool EndSubmitStatusReport(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/auctionsearcher/GetConfigFilenames", RequestNamespace="http://www.vendor.example/auctionsearcher", ResponseNamespace="http://www.vendor.example/auctionsearcher", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetConfigFilenames() {
            object[] results = this.Invoke("GetConfigFilenames", new object[0]);
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <summary>
        /// callback runs when the reply is ready, and asyncState is handed back through the
        /// IAsyncResult; EndGetConfigFilenames must then be called to get the DataSet.
        /// </summary>
        public System.IAsyncResult BeginGetConfigFilenames(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetConfigFilenames", new object[0], callback, asyncState);
        }
        
        public System.Data.DataSet EndGetConfigFilenames(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Data.DataSet)(results[0]));
        }
    }
}
