/// <summary>
/// Base for components whose saved state is a single isDone flag. Save records what the subclass's
/// IsDone returns, and Load passes a stored flag to OnCheckpointLoad, doing nothing when no record
/// exists.
/// </summary>
public abstract class RememberIsDone : Remember
{
    public class SaveLoadData
    {
        public bool isDone;
    }

    public override void Save()
    {
        SaveLoadData data = new SaveLoadData();
        data.isDone = IsDone();

        SaveObject(data);
    }

    public override void Load()
    {
        SaveLoadData objectData = LoadObject<SaveLoadData>();

        if (objectData == null)
            return;

        OnCheckpointLoad(objectData.isDone);
    }

    public abstract bool IsDone();

    public abstract void OnCheckpointLoad(bool newIsDone);
}
