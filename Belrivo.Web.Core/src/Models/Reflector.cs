using System;
using System.Linq.Expressions;

namespace Belrivo.Web.Models
{
    public static class Reflector
    {
        /// <summary>
        /// The name of the property the expression reads, e.g. d => d.Code gives "Code".
        /// </summary>
        public static string GetName<T>(Expression<Func<T, object>> expression)
        {
            var body = expression.Body is UnaryExpression ? ((UnaryExpression)expression.Body).Operand : expression.Body;
            return ((MemberExpression)body).Member.Name;
        }

        public static string GetName<T>(T model, Expression<Func<T, object>> expression)
        {
            return GetName(expression);
        }
    }
}
