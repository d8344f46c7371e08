using UnityEngine;

public class Gyro : DamageTaker
{
    public Gyro()
    {
    }
}
