/*
 * Client proxy for a SOAP authentication service: Authenticate sends an AuthenticationInfo and
 * returns the one the server sends back, either by a blocking call or through a
 * BeginAuthenticate/EndAuthenticate pair. SoapHttpClientProtocol handles SOAP serialization and
 * HTTP transport, so each method only names the operation and casts the first result.
 */
namespace Certes.AuctionSearcher.Client.AuthenticatorWS {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="AuthenticatorSoap", Namespace="http://www.vendor.example/AuctionSearcher/security")]
    public class Authenticator : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// The endpoint is fixed here; a caller that needs another server sets Url on the instance
        /// before the first call.
        /// </summary>
        public Authenticator() {
            this.Url = "http://www.vendor.example/auctionsearcher/security/authenticator.asmx";
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.vendor.example/AuctionSearcher/security/Authenticate", RequestNamespace="http://www.vendor.example/AuctionSearcher/security", ResponseNamespace="http://www.vendor.example/AuctionSearcher/security", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Certes.AuctionSearcher.Common.Security.AuthenticationInfo Authenticate(Certes.AuctionSearcher.Common.Security.AuthenticationInfo authenticationInformation) {
            object[] results = this.Invoke("Authenticate", new object[] {
                        authenticationInformation});
            return ((Certes.AuctionSearcher.Common.Security.AuthenticationInfo)(results[0]));
        }
        
        public System.IAsyncResult BeginAuthenticate(Certes.AuctionSearcher.Common.Security.AuthenticationInfo authenticationInformation, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Authenticate", new object[] {
                        authenticationInformation}, callback, asyncState);
        }
        
        /// <summary>
        /// asyncResult must come from BeginAuthenticate on this proxy; EndInvoke blocks until the
        /// reply arrives and rethrows any error the call raised.
        /// </summary>
        public Certes.AuctionSearcher.Common.Security.AuthenticationInfo EndAuthenticate(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Certes.AuctionSearcher.Common.Security.AuthenticationInfo)(results[0]));
        }
    }
}
