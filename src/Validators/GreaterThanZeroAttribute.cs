/*
 * A data-annotation attribute that passes only positive decimal, int or double values. Null and
 * any other type fail.
 */
using System.ComponentModel.DataAnnotations;

namespace BlazorClient.Client.Validators
{
    public class GreaterThanZeroAttribute : ValidationAttribute
    {
        public GreaterThanZeroAttribute()
        {
            // A named ErrorMessage argument in the attribute usage is set after this constructor
            // runs, so it overrides this default.
            if (string.IsNullOrEmpty(ErrorMessage))
            {
                ErrorMessage = "The value must be greater than zero.";
            }
        }

        public override bool IsValid(object value)
        {
            if (value == null)
            {
                return false;
            }

            // Use pattern matching to validate the type and the value
            return value switch
            {
                decimal d => d > decimal.Zero,
                int i => i > 0,
                double db => db > 0,
                _ => false // Return false for unsupported types
            };
        }
    }
}
