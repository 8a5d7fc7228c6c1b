/*
 * Typed list wrappers over CollectionBase for instructions. The general collection holds mixed
 * instruction kinds; it can filter them by runtime type into memory or reset collections, append
 * such collections back in enumeration order, and sort. Sorting relies on the elements' own
 * IComparable implementation through ArrayList.Sort, so the resulting order is defined by the
 * instruction classes.
 */
using System;
using System.Collections;

public class AsiInstructionCollection : CollectionBase
{
    public override string ToString()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        foreach (AsiInstruction m in this)
        {
            sb.Append(m.ToString()).Append(Environment.NewLine);
        }

        return sb.ToString();
    }
    public AsiInstructionCollection()
    {
    }

    /// <summary>
    /// Builds a new collection on every access from the instructions whose runtime type is
    /// AsiMemoryInstruction or derived from it. Adding to or removing from the returned collection
    /// leaves this one unchanged.
    /// </summary>
    public AsiMemoryInstructionCollection MemoryInstructions
    {
        get 
        {
            AsiMemoryInstructionCollection memInstructions = new AsiMemoryInstructionCollection();

            foreach (AsiInstruction m in this)
            {
                if (m is AsiMemoryInstruction)
                {
                    memInstructions.Add((AsiMemoryInstruction)m);
                }
            }

            return memInstructions;
        }
    }
    
    /// <summary>
    /// Builds a new collection on every access, in list order, from the instructions whose runtime
    /// type is AsiResetInstruction or derived from it.
    /// </summary>
    public AsiResetInstructionCollection ResetInstructions
    {
        get
        {
            AsiResetInstructionCollection resetInstructions = new AsiResetInstructionCollection();

            foreach (AsiInstruction m in this)
            {
                if (m is AsiResetInstruction)
                {
                    resetInstructions.Add((AsiResetInstruction)m);
                }
            }

            return resetInstructions;
        }
    }

    public AsiInstruction this[int index]
    {
        get
        {
            return (AsiInstruction)List[index];
        }
        set
        {
            List[index] = value;
        }
    }

    public int Add(AsiInstruction instruction)
    {
        return List.Add(instruction);
    }

    public void Add(AsiResetInstructionCollection resets)
    {
        foreach (AsiResetInstruction r in resets)
        {
            Add(r);
        }
    }

    public void Add(AsiMemoryInstructionCollection loads)
    {
        foreach (AsiMemoryInstruction l in loads)
        {
            Add(l);
        }
    }

    public void Sort()
    {
        // ArrayList.Sort throws InvalidOperationException if an element cannot be compared through
        // IComparable.
        this.InnerList.Sort();
    }
}

public class AsiMemoryInstructionCollection : CollectionBase
{
    public AsiMemoryInstruction this[int index]
    {
        get
        {
            return (AsiMemoryInstruction)List[index];
        }
        set
        {
            List[index] = value;
        }
    }

    public override string ToString()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        foreach (AsiMemoryInstruction m in this)
        {
            sb.Append(m.ToString()).Append(Environment.NewLine);
        }

        return sb.ToString();
    }
    public AsiMemoryInstructionCollection()
    {
    }

    public int Add(AsiMemoryInstruction instruction)
    {
        return List.Add(instruction);
    }

    public void Sort()
    {
        this.InnerList.Sort();
    }
}

public class AsiResetInstructionCollection : CollectionBase
{
    public override string ToString()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        foreach (AsiResetInstruction m in this)
        {
            sb.Append(m.ToString()).Append(Environment.NewLine);
        }

        return sb.ToString();
    }

    public AsiResetInstruction this[int index]
    {
        get
        {
            return (AsiResetInstruction)List[index];
        }
        set
        {
            List[index] = value;
        }
    }

    public AsiResetInstructionCollection()
    {
    }

    public int Add(AsiResetInstruction instruction)
    {
        return List.Add(instruction);
    }
}
