namespace GalneRio.WSIService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3056.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CMS_soap_competitionBinding", Namespace="https://www.webservice.example/soap/soapServer.php")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(SoapEngagement))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(SoapEquipe))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(SoapCategorie))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(SoapEpreuve))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(SoapLicencie))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(SoapEvent))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(SoapClub))]
    public class CMS_soap_competitionService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback loginOperationCompleted;
        
        private System.Threading.SendOrPostCallback getClubsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getClubIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback getEventsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getLicensedOperationCompleted;
        
        private System.Threading.SendOrPostCallback addResultOperationCompleted;
        
        private System.Threading.SendOrPostCallback getEpreuvesOperationCompleted;
        
        private System.Threading.SendOrPostCallback getEngagementsOperationCompleted;
        private System.Boolean useDefaultCredentialsSetExplicitly;
        
        public CMS_soap_competitionService() {
            this.Url = global::GalneRio.Properties.Settings.Default.GalneRio_WSIService_CMS_soap_competitionService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event loginCompletedEventHandler loginCompleted;
        
        public event getClubsCompletedEventHandler getClubsCompleted;
        
        public event getClubIdCompletedEventHandler getClubIdCompleted;
        
        public event getEventsCompletedEventHandler getEventsCompleted;
        
        public event getLicensedCompletedEventHandler getLicensedCompleted;
        
        public event addResultCompletedEventHandler addResultCompleted;
        
        public event getEpreuvesCompletedEventHandler getEpreuvesCompleted;
        
        public event getEngagementsCompletedEventHandler getEngagementsCompleted;
        
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("https://www.webservice.example/soap/soapServer.php#login", RequestNamespace="https://www.webservice.example/soap/soapServer.php", ResponseNamespace="https://www.webservice.example/soap/soapServer.php")]
        public bool login([System.Xml.Serialization.SoapElementAttribute("login")] string login1, string password) {
            object[] results = this.Invoke("login", new object[] {
                        login1,
                        password});
            return ((bool)(results[0]));
        }
        
        public void loginAsync(string login1, string password) {
            this.loginAsync(login1, password, null);
        }
        
        public void loginAsync(string login1, string password, object userState) {
            if ((this.loginOperationCompleted == null)) {
                this.loginOperationCompleted = new System.Threading.SendOrPostCallback(this.OnloginOperationCompleted);
            }
            this.InvokeAsync("login", new object[] {
                        login1,
                        password}, this.loginOperationCompleted, userState);
        }
        
        private void OnloginOperationCompleted(object arg) {
            if ((this.loginCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.loginCompleted(this, new loginCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("https://www.webservice.example/soap/soapServer.php#getClubs", RequestNamespace="https://www.webservice.example/soap/soapServer.php", ResponseNamespace="https://www.webservice.example/soap/soapServer.php")]
        public SoapClub[] getClubs() {
            object[] results = this.Invoke("getClubs", new object[0]);
            return ((SoapClub[])(results[0]));
        }
        
        public void getClubsAsync() {
            this.getClubsAsync(null);
        }
        
        public void getClubsAsync(object userState) {
            if ((this.getClubsOperationCompleted == null)) {
                this.getClubsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetClubsOperationCompleted);
            }
            this.InvokeAsync("getClubs", new object[0], this.getClubsOperationCompleted, userState);
        }
        
        private void OngetClubsOperationCompleted(object arg) {
            if ((this.getClubsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getClubsCompleted(this, new getClubsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("https://www.webservice.example/soap/soapServer.php#getClubId", RequestNamespace="https://www.webservice.example/soap/soapServer.php", ResponseNamespace="https://www.webservice.example/soap/soapServer.php")]
        public int getClubId() {
            object[] results = this.Invoke("getClubId", new object[0]);
            return ((int)(results[0]));
        }
        
        public void getClubIdAsync() {
            this.getClubIdAsync(null);
        }
        
        public void getClubIdAsync(object userState) {
            if ((this.getClubIdOperationCompleted == null)) {
                this.getClubIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetClubIdOperationCompleted);
            }
            this.InvokeAsync("getClubId", new object[0], this.getClubIdOperationCompleted, userState);
        }
        
        private void OngetClubIdOperationCompleted(object arg) {
            if ((this.getClubIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getClubIdCompleted(this, new getClubIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("https://www.webservice.example/soap/soapServer.php#getEvents", RequestNamespace="https://www.webservice.example/soap/soapServer.php", ResponseNamespace="https://www.webservice.example/soap/soapServer.php")]
        public SoapEvent[] getEvents() {
            object[] results = this.Invoke("getEvents", new object[0]);
            return ((SoapEvent[])(results[0]));
        }
        
        public void getEventsAsync() {
            this.getEventsAsync(null);
        }
        
        public void getEventsAsync(object userState) {
            if ((this.getEventsOperationCompleted == null)) {
                this.getEventsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetEventsOperationCompleted);
            }
            this.InvokeAsync("getEvents", new object[0], this.getEventsOperationCompleted, userState);
        }
        
        private void OngetEventsOperationCompleted(object arg) {
            if ((this.getEventsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getEventsCompleted(this, new getEventsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("https://www.webservice.example/soap/soapServer.php#getLicensed", RequestNamespace="https://www.webservice.example/soap/soapServer.php", ResponseNamespace="https://www.webservice.example/soap/soapServer.php")]
        public SoapLicencie[] getLicensed() {
            object[] results = this.Invoke("getLicensed", new object[0]);
            return ((SoapLicencie[])(results[0]));
        }
        
        public void getLicensedAsync() {
            this.getLicensedAsync(null);
        }
        
        public void getLicensedAsync(object userState) {
            if ((this.getLicensedOperationCompleted == null)) {
                this.getLicensedOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetLicensedOperationCompleted);
            }
            this.InvokeAsync("getLicensed", new object[0], this.getLicensedOperationCompleted, userState);
        }
        
        private void OngetLicensedOperationCompleted(object arg) {
            if ((this.getLicensedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getLicensedCompleted(this, new getLicensedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("https://www.webservice.example/soap/soapServer.php#addResult", RequestNamespace="https://www.webservice.example/soap/soapServer.php", ResponseNamespace="https://www.webservice.example/soap/soapServer.php")]
        public bool addResult(int iCompetitionId, int iEpreuveId, int iCategoryId, string sLicenceNumber, string sTeam, string sTime, int iPosition, int iClub, string sGenre, string sNameClub, string sEpreuveName, int iEpreuveType, bool bFinalResult) {
            object[] results = this.Invoke("addResult", new object[] {
                        iCompetitionId,
                        iEpreuveId,
                        iCategoryId,
                        sLicenceNumber,
                        sTeam,
                        sTime,
                        iPosition,
                        iClub,
                        sGenre,
                        sNameClub,
                        sEpreuveName,
                        iEpreuveType,
                        bFinalResult});
            return ((bool)(results[0]));
        }
        
        public void addResultAsync(int iCompetitionId, int iEpreuveId, int iCategoryId, string sLicenceNumber, string sTeam, string sTime, int iPosition, int iClub, string sGenre, string sNameClub, string sEpreuveName, int iEpreuveType, bool bFinalResult) {
            this.addResultAsync(iCompetitionId, iEpreuveId, iCategoryId, sLicenceNumber, sTeam, sTime, iPosition, iClub, sGenre, sNameClub, sEpreuveName, iEpreuveType, bFinalResult, null);
        }
        
        public void addResultAsync(int iCompetitionId, int iEpreuveId, int iCategoryId, string sLicenceNumber, string sTeam, string sTime, int iPosition, int iClub, string sGenre, string sNameClub, string sEpreuveName, int iEpreuveType, bool bFinalResult, object userState) {
            if ((this.addResultOperationCompleted == null)) {
                this.addResultOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddResultOperationCompleted);
            }
            this.InvokeAsync("addResult", new object[] {
                        iCompetitionId,
                        iEpreuveId,
                        iCategoryId,
                        sLicenceNumber,
                        sTeam,
                        sTime,
                        iPosition,
                        iClub,
                        sGenre,
                        sNameClub,
                        sEpreuveName,
                        iEpreuveType,
                        bFinalResult}, this.addResultOperationCompleted, userState);
        }
        
        private void OnaddResultOperationCompleted(object arg) {
            if ((this.addResultCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.addResultCompleted(this, new addResultCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("https://www.webservice.example/soap/soapServer.php#getEpreuves", RequestNamespace="https://www.webservice.example/soap/soapServer.php", ResponseNamespace="https://www.webservice.example/soap/soapServer.php")]
        public SoapEpreuve[] getEpreuves(int idCompetition) {
            object[] results = this.Invoke("getEpreuves", new object[] {
                        idCompetition});
            return ((SoapEpreuve[])(results[0]));
        }
        
        public void getEpreuvesAsync(int idCompetition) {
            this.getEpreuvesAsync(idCompetition, null);
        }
        
        public void getEpreuvesAsync(int idCompetition, object userState) {
            if ((this.getEpreuvesOperationCompleted == null)) {
                this.getEpreuvesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetEpreuvesOperationCompleted);
            }
            this.InvokeAsync("getEpreuves", new object[] {
                        idCompetition}, this.getEpreuvesOperationCompleted, userState);
        }
        
        private void OngetEpreuvesOperationCompleted(object arg) {
            if ((this.getEpreuvesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getEpreuvesCompleted(this, new getEpreuvesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("https://www.webservice.example/soap/soapServer.php#getEngagements", RequestNamespace="https://www.webservice.example/soap/soapServer.php", ResponseNamespace="https://www.webservice.example/soap/soapServer.php")]
        public SoapEquipe[] getEngagements(int idEpreuve, int idCompetition) {
            object[] results = this.Invoke("getEngagements", new object[] {
                        idEpreuve,
                        idCompetition});
            return ((SoapEquipe[])(results[0]));
        }
        
        public void getEngagementsAsync(int idEpreuve, int idCompetition) {
            this.getEngagementsAsync(idEpreuve, idCompetition, null);
        }
        
        public void getEngagementsAsync(int idEpreuve, int idCompetition, object userState) {
            if ((this.getEngagementsOperationCompleted == null)) {
                this.getEngagementsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetEngagementsOperationCompleted);
            }
            this.InvokeAsync("getEngagements", new object[] {
                        idEpreuve,
                        idCompetition}, this.getEngagementsOperationCompleted, userState);
        }
        
        private void OngetEngagementsOperationCompleted(object arg) {
            if ((this.getEngagementsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getEngagementsCompleted(this, new getEngagementsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="https://www.webservice.example/soap/soapServer.php")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Serializable()]
    public class SoapClub {
        
        private System.Nullable<int> idField;
        
        private string nameField;
        
        private string full_nameField;
        
        private System.Nullable<int> affiliationField;
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public System.Nullable<int> id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string full_name {
            get {
                return this.full_nameField;
            }
            set {
                this.full_nameField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public System.Nullable<int> affiliation {
            get {
                return this.affiliationField;
            }
            set {
                this.affiliationField = value;
            }
        }
    }
    
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="https://www.webservice.example/soap/soapServer.php")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Serializable()]
    public class SoapEngagement {
        
        private string typeField;
        
        private string numeroField;
        
        private string nomField;
        
        private string prenomField;
        
        private System.Nullable<int> nationnaliteField;
        
        private string dateNaissanceField;
        
        private string lieuNaissanceField;
        
        private string dptNaissanceField;
        
        private string sexeField;
        
        private string adresseField;
        
        private string adresse_suiteField;
        
        private string code_postalField;
        
        private string villeField;
        
        private string paysField;
        
        private string telephoneField;
        
        private string portableField;
        
        private string emailField;
        
        private string perfField;
        
        private System.Nullable<int> clubField;
        
        private System.Nullable<int> clubInviteIdField;
        
        private string clubInviteNameField;
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string numero {
            get {
                return this.numeroField;
            }
            set {
                this.numeroField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string nom {
            get {
                return this.nomField;
            }
            set {
                this.nomField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string prenom {
            get {
                return this.prenomField;
            }
            set {
                this.prenomField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public System.Nullable<int> nationnalite {
            get {
                return this.nationnaliteField;
            }
            set {
                this.nationnaliteField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string dateNaissance {
            get {
                return this.dateNaissanceField;
            }
            set {
                this.dateNaissanceField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string lieuNaissance {
            get {
                return this.lieuNaissanceField;
            }
            set {
                this.lieuNaissanceField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string dptNaissance {
            get {
                return this.dptNaissanceField;
            }
            set {
                this.dptNaissanceField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string sexe {
            get {
                return this.sexeField;
            }
            set {
                this.sexeField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string adresse {
            get {
                return this.adresseField;
            }
            set {
                this.adresseField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string adresse_suite {
            get {
                return this.adresse_suiteField;
            }
            set {
                this.adresse_suiteField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string code_postal {
            get {
                return this.code_postalField;
            }
            set {
                this.code_postalField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string ville {
            get {
                return this.villeField;
            }
            set {
                this.villeField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string pays {
            get {
                return this.paysField;
            }
            set {
                this.paysField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string telephone {
            get {
                return this.telephoneField;
            }
            set {
                this.telephoneField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string portable {
            get {
                return this.portableField;
            }
            set {
                this.portableField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string email {
            get {
                return this.emailField;
            }
            set {
                this.emailField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string perf {
            get {
                return this.perfField;
            }
            set {
                this.perfField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public System.Nullable<int> club {
            get {
                return this.clubField;
            }
            set {
                this.clubField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public System.Nullable<int> clubInviteId {
            get {
                return this.clubInviteIdField;
            }
            set {
                this.clubInviteIdField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string clubInviteName {
            get {
                return this.clubInviteNameField;
            }
            set {
                this.clubInviteNameField = value;
            }
        }
    }
    
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="https://www.webservice.example/soap/soapServer.php")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Serializable()]
    public class SoapEquipe {
        
        private SoapEngagement[] engagementsField;
        
        private System.Nullable<int> idField;
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public SoapEngagement[] engagements {
            get {
                return this.engagementsField;
            }
            set {
                this.engagementsField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public System.Nullable<int> id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
    }
    
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="https://www.webservice.example/soap/soapServer.php")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Serializable()]
    public class SoapCategorie {
        
        private System.Nullable<int> idField;
        
        private string nomField;
        
        private System.Nullable<int> naiss_maxField;
        
        private System.Nullable<int> naiss_minField;
        
        private System.Nullable<int> anneeField;
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public System.Nullable<int> id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string nom {
            get {
                return this.nomField;
            }
            set {
                this.nomField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public System.Nullable<int> naiss_max {
            get {
                return this.naiss_maxField;
            }
            set {
                this.naiss_maxField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public System.Nullable<int> naiss_min {
            get {
                return this.naiss_minField;
            }
            set {
                this.naiss_minField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public System.Nullable<int> annee {
            get {
                return this.anneeField;
            }
            set {
                this.anneeField = value;
            }
        }
    }
    
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="https://www.webservice.example/soap/soapServer.php")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Serializable()]
    public class SoapEpreuve {
        
        private System.Nullable<int> idField;
        
        private string nomField;
        
        private string typeField;
        
        private string genreField;
        
        private System.Nullable<int> distanceField;
        
        private string uniteField;
        
        private System.Nullable<int> nombreField;
        
        private System.Nullable<int> anneeField;
        
        private SoapCategorie[] categoriesField;
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public System.Nullable<int> id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string nom {
            get {
                return this.nomField;
            }
            set {
                this.nomField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string genre {
            get {
                return this.genreField;
            }
            set {
                this.genreField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public System.Nullable<int> distance {
            get {
                return this.distanceField;
            }
            set {
                this.distanceField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string unite {
            get {
                return this.uniteField;
            }
            set {
                this.uniteField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public System.Nullable<int> nombre {
            get {
                return this.nombreField;
            }
            set {
                this.nombreField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public System.Nullable<int> annee {
            get {
                return this.anneeField;
            }
            set {
                this.anneeField = value;
            }
        }
        
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public SoapCategorie[] categories {
            get {
                return this.categoriesField;
            }
            set {
                this.categoriesField = value;
            }
        }
    }

    [System.Xml.Serialization.SoapTypeAttribute(Namespace="https://www.webservice.example/soap/soapServer.php")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Serializable()]
    public class SoapLicencie {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3056.0")]
    public delegate void loginCompletedEventHandler(object sender, loginCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3056.0")]
    public delegate void getClubsCompletedEventHandler(object sender, getClubsCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3056.0")]
    public delegate void getClubIdCompletedEventHandler(object sender, getClubIdCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3056.0")]
    public delegate void getEventsCompletedEventHandler(object sender, getEventsCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3056.0")]
    public delegate void getLicensedCompletedEventHandler(object sender, getLicensedCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3056.0")]
    public delegate void addResultCompletedEventHandler(object sender, addResultCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3056.0")]
    public delegate void getEpreuvesCompletedEventHandler(object sender, getEpreuvesCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.3056.0")]
    public delegate void getEngagementsCompletedEventHandler(object sender, getEngagementsCompletedEventArgs e);
}
