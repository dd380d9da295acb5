using System;

namespace Dalnerix.SSO.Client
{
    /// <summary>
    /// Base addresses of the SSO and CSM services, all built from one root. The environment
    /// variable DALNERIX_SSO_URL, when set, replaces the production and test roots.
    /// </summary>
    internal class SSOAddresses
    {
        private const string UrlVariable = "DALNERIX_SSO_URL";
        private const string ProductionRoot = "https://sso.dalnerix.com/";
        private const string TestRoot = "https://sso-test.dalnerix.com/";

        public Uri Base { get; private set; }
        public Uri SecuredBase { get; private set; }
        public Uri PublicBase { get; private set; }
        public Uri PublicAuthBase { get; private set; }
        public Uri CSMBase { get; private set; }

        public SSOAddresses(bool isProductionEnvironment)
        {
            string root = Environment.GetEnvironmentVariable(UrlVariable);
            if (string.IsNullOrEmpty(root))
            {
                root = isProductionEnvironment ? ProductionRoot : TestRoot;
            }

            Base = new Uri(root);
            SecuredBase = Base;
            PublicBase = new Uri(Base, "public/");
            PublicAuthBase = new Uri(PublicBase, "authenticate/");
            CSMBase = new Uri(Base, "csm/");
        }
    }
}
