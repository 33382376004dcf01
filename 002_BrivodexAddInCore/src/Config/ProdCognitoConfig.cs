/*
 * Supplies fixed Cognito client and pool identifiers through ICognitoConfig.
 */
namespace Brivodex.AddIn.Core.Config
{
    public class ProdCognitoConfig : ICognitoConfig
    {
        public string ClientId => "YOUR_COGNITO_CLIENT_ID";
        public string PoolId => "YOUR_COGNITO_POOL_ID";
    }
}
