/*
 * Common parser contract: Request takes an optional token, Require a mandatory one, and Parse
 * builds one query term.
 */
namespace SylaVo.DataAccess.TextQueryParser
{
    public abstract class BaseParser
    {
        public abstract bool Request(ParseToken.TokenType requestedType, out ParseToken requestedToken);

        public abstract ParseToken Require(ParseToken.TokenType requiredType);

        public abstract IQueryTerm Parse();
    }
}
