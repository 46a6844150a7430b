// Stand-in for the VALRELIO platform's query conditions (VALRELIO.Runtime.EntityService.Conditions).
namespace VALRELIO.Runtime.EntityService.Conditions
{
    public class Condition
    {
        private Condition(string propertyName, object value)
        {
            PropertyName = propertyName;
            Value = value;
        }

        public string PropertyName { get; }

        public object Value { get; }

        public static Condition Equal(string propertyName, object value)
        {
            return new Condition(propertyName, value);
        }
    }
}
