namespace Core.Models
{
    /// <summary>
    /// Обычные операторы сравнения обьектов
    /// </summary>
    public enum ComparisonOperator
    {
        Equals,           
        NotEquals,        
        GreaterThan,      
        LessThan,         
        GreaterOrEqual,   
        LessOrEqual       
    }
}
