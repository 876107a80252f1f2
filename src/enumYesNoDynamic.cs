/// <summary>
/// Four states; Yes has value 0, so default(enumYesNoDynamic) is Yes.
/// </summary>
public enum enumYesNoDynamic
{
    Yes,
    No,
    Dynamic,
    NotSet
}
