/*
 * A recipe for a limited series of goals. Each GetNextGoal call spends one of Count uses and
 * builds a Goal from the fixed type, flags and reward passed in, then returns null once Left
 * reaches zero.
 */
using System;
                     

//вариант, из которого будет генериться цель
public class GoalVariant
{
    public GoalType Type { get; private set; }

    public bool InOneDismount { get; private set; }

    public string Additional { get; private set; }

    public int ApearAfter { get; private set; }

    public Func<int, int> AmountFunc { get; private set; }

    public int Count { get; private set; }

    public int Left { get; private set; }


    public GoalVariant(GoalType type, bool once, string additional, int count, Func<int, int> amountFunc, int aperAfter = 0)
    {
        Type = type;
        InOneDismount = once;
        Additional = additional;
        Count = count;
        Left = Count;

        AmountFunc = amountFunc;

        ApearAfter = aperAfter;
    }



    public Goal GetNextGoal(int reward)
    {
        if (Left == 0)
            return null;

        // Stays 0 when no AmountFunc was supplied.
        int amount = 0;

        Left--;

        if (AmountFunc != null)
        {
            // After the decrement, Count - Left is the 1-based index of this use: with Count 3,
            // successive calls pass 1, 2 and 3.
            amount = AmountFunc(Count - Left);
        }

        return  new Goal(reward, Type, amount, InOneDismount, Additional);
    }
}
