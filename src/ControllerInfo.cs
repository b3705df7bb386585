/// <summary>What a repulsor knows of another controller that overlaps it.</summary>
public class ControllerInfo
{
    public OverlapRepulsorBehaviour repulser;
}
