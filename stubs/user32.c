/*
 * Stand-in for Windows' global hotkey service (user32 RegisterHotKey / UnregisterHotKey), which
 * these machines lack. Built to stubs/libuser32.so; Mono loads it for user32.dll when
 * LD_LIBRARY_PATH names stubs/. It only keeps the registrations: no key press comes through it.
 */
#include <stddef.h>

#define MAX_HOTKEYS 64

struct hotkey {
	void *hwnd;
	int id;
	unsigned int modifiers;
	unsigned int vk;
	int used;
};

static struct hotkey hotkeys[MAX_HOTKEYS];

int RegisterHotKey(void *hwnd, int id, unsigned int modifiers, unsigned int vk)
{
	struct hotkey *free_slot = NULL;
	for (int i = 0; i < MAX_HOTKEYS; i++) {
		struct hotkey *k = &hotkeys[i];
		if (!k->used) {
			if (free_slot == NULL)
				free_slot = k;
		} else if ((k->modifiers == modifiers && k->vk == vk) || (k->hwnd == hwnd && k->id == id)) {
			return 0;
		}
	}
	if (free_slot == NULL)
		return 0;
	free_slot->hwnd = hwnd;
	free_slot->id = id;
	free_slot->modifiers = modifiers;
	free_slot->vk = vk;
	free_slot->used = 1;
	return 1;
}

int UnregisterHotKey(void *hwnd, int id)
{
	for (int i = 0; i < MAX_HOTKEYS; i++) {
		if (hotkeys[i].used && hotkeys[i].hwnd == hwnd && hotkeys[i].id == id) {
			hotkeys[i].used = 0;
			return 1;
		}
	}
	return 0;
}
