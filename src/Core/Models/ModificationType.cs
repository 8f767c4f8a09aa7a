/*
 * How a value is changed: set outright, added to, or toggled.
 */
namespace Core.Models
{
    public enum ModificationType
    {
        Set,    
        Add,    
        Toggle  
    }
}
