/*
 * Kinds of condition checked: typed variables, item possession or a completed quest.
 */
namespace Core.Models
{
    public enum ConditionType
    {
        IntVariable,      
        BoolVariable,     
        StringVariable,   
        HasItem,          
        QuestCompleted    
    }
}
