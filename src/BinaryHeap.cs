/// <summary>
/// Keeps items in an array-backed binary min-heap ordered by fValue. addNode writes at the tail and
/// sifts up, and popRoot moves the tail to the root and sifts down. As a result, popRoot returns an
/// item with the smallest fValue, or default(T) when the heap is empty. count marks how many
/// leading slots are live, and the array grows by 32 slots whenever it is full.
/// </summary>
public class BinaryHeap<T> where T : IfValue
{
    private const int defaultSize = 32;

    public T[] data;
    public int count;
    private int maxCount = BinaryHeap<T>.defaultSize;

    public BinaryHeap()
    {
        this.data = new T[defaultSize];
    }

    private void reSize()
    {
        //高效调整容量
        this.maxCount += defaultSize;
        // Growth is linear, so capacity goes 32, 64, 96, and only the first count items are
        // copied.
        T[] _tmp = new T[maxCount];
        for (int i = 0; i < count; ++i)
        {
            _tmp[i] = data[i];
        }
        data = _tmp;
    }

    private void upHeap(int index)
    {
        //记录新增对象值
        T tmp = data[index];
        // Each parent with a larger fValue is pulled down into the hole, and a parent with an
        // equal fValue stops the climb. The loop ends at the root because parent(0) is -1.
        for (int i = this.parent(index); i > -1 && tmp.fValue < data[i].fValue; i = parent(index))
        {
            //上移父亲对象
            data[index] = data[i];
            //接力继续上移
            index = i;
        }
        //更新节点
        data[index] = tmp;
    }

    public void addNode(T node)
    {
        //必要的自动扩展
        if (count >= maxCount)
            reSize();
        //尾部
        data[count] = node; 
        //上浮节点位置
        this.upHeap(count); 
        //增加计数
        ++count;
    }

    private int parent(int index)
    {
        // Children of index k sit at 2k+1 and 2k+2, so indices 5 and 6 both map back to parent 2.
        return (index - 1) >> 1;
    }

    private int child1(int index)
    {
        return (index << 1) + 1;
    }

    private int child2(int index)
    {
        return (index << 1) + 2;
    }

    private void downHeap(int index)
    {
        //记录当前值
        T tmp = data[index];
        while (true)
        {
            //越界
            int child1 = this.child1(index);
            if (child1 >= count)
                break; 
            //越界
            int child2 = this.child2(index);
            int child = 0;

            if(child2 >= count)
            {
                child = child1;
            }
            else
            {
                //更小的
                child = data[child1].fValue <= data[child2].fValue ? child1 : child2;
            }

            if (data[child].fValue < tmp.fValue)
            {
                //把小的往上挪
                data[index] = data[child];
                //接力继续查找下沉位置
                index = child;
            }
            else
            {
                break;
            }
        }
        //更新节点
        data[index] = tmp;
    }

    public T popRoot()
    {
        if (count == 0)
        {
            return default(T);
        }

        //记录返回的节点对象
        T rootnode = data[0];
        //树节点减一
        --count;
        //尾部挪到root
        data[0] = data[count];
        //clear尾部
        data[count] = default(T);
        //交换后重建二叉树
        this.downHeap(0);
        return rootnode;
    }

	public void clear()
	{
		for (int i = 0; i < count; ++i)
        {
		    data[i] = default(T);
        }
	    count = 0;
	}

}
