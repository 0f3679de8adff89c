/*
 * Gathers each DataInfo the AssetLoader passes to its callback into DataContainers when the
 * container builds it.
 */
using System.Collections.Generic;
using Zenject;

[Bind]
public class DataRepo
{
  public List<DataInfo> DataContainers = new List<DataInfo>();

  [Inject]
  private DataRepo(AssetLoader assetLoader) {
    assetLoader.LoadAll<DataInfo>(x
      => DataContainers.Add(x));
  }
}
