namespace Dalnerix.SSO.Client.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), global::System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resource()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Dalnerix.SSO.Client.Properties.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string AccountTemporaryBlockedMessage
        {
            get
            {
                return ResourceManager.GetString("AccountTemporaryBlockedMessage", resourceCulture);
            }
        }

        internal static string AuthenticateURL
        {
            get
            {
                return ResourceManager.GetString("AuthenticateURL", resourceCulture);
            }
        }

        internal static string CertificateAlreadyAddedExceptionMessage
        {
            get
            {
                return ResourceManager.GetString("CertificateAlreadyAddedExceptionMessage", resourceCulture);
            }
        }

        internal static string CertificateFileAccessException
        {
            get
            {
                return ResourceManager.GetString("CertificateFileAccessException", resourceCulture);
            }
        }

        internal static string CertificateImportException
        {
            get
            {
                return ResourceManager.GetString("CertificateImportException", resourceCulture);
            }
        }

        internal static string CertificatePasswordException
        {
            get
            {
                return ResourceManager.GetString("CertificatePasswordException", resourceCulture);
            }
        }

        internal static string ClientAlreadyInitialized
        {
            get
            {
                return ResourceManager.GetString("ClientAlreadyInitialized", resourceCulture);
            }
        }

        internal static string ClientNotInitialized
        {
            get
            {
                return ResourceManager.GetString("ClientNotInitialized", resourceCulture);
            }
        }

        internal static string CSMExceptionMessage
        {
            get
            {
                return ResourceManager.GetString("CSMExceptionMessage", resourceCulture);
            }
        }

        internal static string EmptyAvatarExceptionMessage
        {
            get
            {
                return ResourceManager.GetString("EmptyAvatarExceptionMessage", resourceCulture);
            }
        }

        internal static string InvalidCredentialsExceptionMessage
        {
            get
            {
                return ResourceManager.GetString("InvalidCredentialsExceptionMessage", resourceCulture);
            }
        }

        internal static string SessionExpiredExceptionMessage
        {
            get
            {
                return ResourceManager.GetString("SessionExpiredExceptionMessage", resourceCulture);
            }
        }

        internal static string SSOConnectionException
        {
            get
            {
                return ResourceManager.GetString("SSOConnectionException", resourceCulture);
            }
        }

        internal static string SSOConnectionException1
        {
            get
            {
                return ResourceManager.GetString("SSOConnectionException1", resourceCulture);
            }
        }

        internal static string SSOExceptionMessage
        {
            get
            {
                return ResourceManager.GetString("SSOExceptionMessage", resourceCulture);
            }
        }

        internal static string TokenSerializationExceptionMessage
        {
            get
            {
                return ResourceManager.GetString("TokenSerializationExceptionMessage", resourceCulture);
            }
        }

        internal static string UnauthorizedOperationExceptionMessage
        {
            get
            {
                return ResourceManager.GetString("UnauthorizedOperationExceptionMessage", resourceCulture);
            }
        }

        internal static string UnexpectedErrorExceptionMessage
        {
            get
            {
                return ResourceManager.GetString("UnexpectedErrorExceptionMessage", resourceCulture);
            }
        }
    }
}
