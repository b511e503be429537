// Landmark coordinate: the same type as Vector4 (16-byte stride in the GPU buffers).
global using Vec4 = UnityEngine.Vector4;
// GameArchitecture names PoolManager without importing Components.Singleton.
global using Components.Singleton;
