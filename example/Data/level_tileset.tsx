<?xml version="1.0" encoding="UTF-8"?>
<tileset version="1.10" name="level_tileset" tilewidth="16" tileheight="16" spacing="0" margin="0" tilecount="8" columns="4">
 <properties>
  <property name="pixelsPerUnit" value="16"/>
 </properties>
 <image source="level_tileset.png" width="64" height="32"/>
</tileset>
