/*
 * Stand-in for the engine's native DLLs (GameEngine.dll, EoCClient.dll, RenderFramework.dll): the entry points
 * MoonGlasses calls through DllImport, with plain state and no rendering. Built with gcc into libengine.so beside
 * MoonGlasses.dll; MoonGlasses.dll.config maps each DLL's mangled entry point to the function here (Mono <dllentry>).
 * The StandIn_* functions are the stand-in's own: they set what the engine would hold (the loaded level).
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

/* ls::FixedString: an index into the engine's table of interned strings; index 0 is "". */
typedef struct { uint32_t Index; } FixedString;

static char** s_Strings;
static uint32_t s_StringCount;
static uint32_t s_StringCapacity;

static uint32_t Intern(const char* value)
{
    if (value == NULL || value[0] == 0)
        return 0;
    for (uint32_t i = 1; i < s_StringCount; i++)
        if (strcmp(s_Strings[i], value) == 0)
            return i;
    if (s_StringCount == 0)
        s_StringCount = 1;
    if (s_StringCount >= s_StringCapacity)
    {
        s_StringCapacity = s_StringCapacity ? s_StringCapacity * 2 : 64;
        s_Strings = realloc(s_Strings, s_StringCapacity * sizeof(char*));
    }
    s_Strings[s_StringCount] = strdup(value);
    return s_StringCount++;
}

static const char* StringOf(FixedString value)
{
    return value.Index > 0 && value.Index < s_StringCount ? s_Strings[value.Index] : "";
}

EXPORT void FixedString_Construct(FixedString* self, const char* value) { self->Index = Intern(value); }
EXPORT void FixedString_Destruct(FixedString* self) { (void)self; }
EXPORT const char* FixedString_GetString(const FixedString* self) { return StringOf(*self); }

/* ls::Level and the level managers (ls:: and ecl::, which share the one loaded level here). */
typedef struct { uint8_t VisualStreamingEnabled; } LevelMetaData;
typedef struct { int32_t Unused; } Scene;
typedef struct
{
    FixedString Name;
    LevelMetaData MetaData;
    Scene Scene;
    float BoundMin[3];
    float BoundMax[3];
} Level;
typedef struct { Level* ActiveLevel; } LevelManager;

static Level s_Level;
static LevelManager s_LevelManager;

EXPORT LevelManager* LevelManager_GetInstance(void) { return &s_LevelManager; }
EXPORT Level* LevelManager_GetActiveLevel(const LevelManager* self) { return self->ActiveLevel; }
EXPORT const FixedString* Level_GetName(const Level* self) { return &self->Name; }
EXPORT LevelMetaData* Level_GetMetaData(Level* self) { return &self->MetaData; }
EXPORT Scene* Level_GetScene(Level* self) { return &self->Scene; }

/* Loads the named level (streaming enabled, bounds from the origin) or, with NULL, unloads it. */
EXPORT void StandIn_SetActiveLevel(const char* name)
{
    if (name == NULL)
    {
        s_LevelManager.ActiveLevel = NULL;
        return;
    }
    memset(&s_Level, 0, sizeof s_Level);
    s_Level.Name.Index = Intern(name);
    s_Level.MetaData.VisualStreamingEnabled = 1;
    s_LevelManager.ActiveLevel = &s_Level;
}

EXPORT void StandIn_SetLevelBounds(const float* min, const float* max)
{
    memcpy(s_Level.BoundMin, min, sizeof s_Level.BoundMin);
    memcpy(s_Level.BoundMax, max, sizeof s_Level.BoundMax);
}

/* c0c: the engine's frame loop and visual streaming; a frame or a streaming pass advances the stream index. */
typedef struct { uint32_t streamIndex; } Core;
static Core s_Core;
static int32_t s_VisualStreamSystemMode;

EXPORT Core* c0c_GetCore(void) { return &s_Core; }
EXPORT void c0c_Wait(void) { s_Core.streamIndex++; }
EXPORT void c0c_WaitForStreaming(void) { s_Core.streamIndex++; }
EXPORT void c0c_SetVisualStreamSystemMode(int32_t mode) { s_VisualStreamSystemMode = mode; }
EXPORT int32_t StandIn_GetVisualStreamSystemMode(void) { return s_VisualStreamSystemMode; }

EXPORT uint8_t c0c_TryGetLevelBound(float* min, float* max)
{
    if (s_LevelManager.ActiveLevel == NULL)
        return 0;
    memcpy(min, s_Level.BoundMin, sizeof s_Level.BoundMin);
    memcpy(max, s_Level.BoundMax, sizeof s_Level.BoundMax);
    return 1;
}

/* BaseApp, its ecs::EntityWorld (whose visual stream system is active) and ls::EntityManager. */
typedef struct { uint8_t VisualStreamSystemActive; } EntityWorld;
typedef struct { int32_t Unused; } EntityManager;
typedef struct { EntityWorld World; EntityManager Entities; } BaseApp;
static BaseApp s_App = { { 1 }, { 0 } };

EXPORT BaseApp* BaseApp_GetAppInstance(void) { return &s_App; }
EXPORT EntityWorld* BaseApp_GetEntityWorld(BaseApp* self) { return &self->World; }
EXPORT EntityManager* BaseApp_GetEntityManager(BaseApp* self) { return &self->Entities; }
EXPORT uint8_t EntityWorld_IsVisualStreamSystemActive(const EntityWorld* self) { return self->VisualStreamSystemActive; }

/* ls::Resource: its mod name (the stand-in MResource allocates it; ls.Resource in stubs/EditorFramework/ls.cs mirrors it). */
typedef struct { FixedString ModName; } Resource;

EXPORT void Resource_SetModName(Resource* self, const FixedString* name) { self->ModName = *name; }

/* ls::WorldMapMetaData, saved as text: one "field value" line per field. */
typedef struct
{
    uint32_t textureWidth, textureHeight;
    float worldWidth, worldHeight, worldX, worldZ;
    int32_t floor;
    FixedString buildingGuid;
    uint8_t triggerGuid[16];
    FixedString texturePath;
    uint8_t renderPatches;
} WorldMapMetaData;

EXPORT uint8_t WorldMapMetaData_SaveFile(const WorldMapMetaData* self, const char* path, uint8_t compress)
{
    FILE* file = fopen(path, "w");
    if (file == NULL)
        return 0;
    fprintf(file, "textureWidth %u\ntextureHeight %u\nworldWidth %g\nworldHeight %g\nworldX %g\nworldZ %g\nfloor %d\n",
        self->textureWidth, self->textureHeight, self->worldWidth, self->worldHeight, self->worldX, self->worldZ, self->floor);
    fprintf(file, "buildingGuid %s\ntriggerGuid ", StringOf(self->buildingGuid));
    for (int i = 0; i < 16; i++)
        fprintf(file, "%02x", self->triggerGuid[i]);
    fprintf(file, "\ntexturePath %s\nrenderPatches %u\ncompress %u\n", StringOf(self->texturePath), self->renderPatches, compress);
    return fclose(file) == 0;
}

/* ls::GameRenderView and rf::CameraController: the stand-in has one of each (the toolkit hands no pointer here). */
static int32_t s_ViewMode;
static struct { float Left, Right, Bottom, Top; uint8_t OffCenter; float NearPlane, FarPlane; } s_Camera = { 0, 0, 0, 0, 0, 0.1f, 1000.0f };

EXPORT void GameRenderView_SetViewMode(void* self, int32_t mode) { (void)self; s_ViewMode = mode; }
EXPORT int32_t StandIn_GetViewMode(void) { return s_ViewMode; }

EXPORT void CameraController_SetOrtho(void* self, float left, float right, float bottom, float top, uint8_t offCenter)
{
    (void)self;
    s_Camera.Left = left;
    s_Camera.Right = right;
    s_Camera.Bottom = bottom;
    s_Camera.Top = top;
    s_Camera.OffCenter = offCenter;
}
EXPORT void CameraController_SetNearPlane(void* self, float value) { (void)self; s_Camera.NearPlane = value; }
EXPORT float CameraController_GetNearPlane(const void* self) { (void)self; return s_Camera.NearPlane; }
EXPORT void CameraController_SetFarPlane(void* self, float value) { (void)self; s_Camera.FarPlane = value; }
EXPORT float CameraController_GetFarPlane(const void* self) { (void)self; return s_Camera.FarPlane; }
